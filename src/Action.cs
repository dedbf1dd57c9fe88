/*
 * Named option sets for pickups, enemy movement and kind, shot targets, and left-or-right facing.
 */
namespace Rollshot
{
    public enum Action { None, Potion, Gold }
    public enum MovementBehavior { Stand, FollowVertical, FollowHorizontal, Follow2Axis }
    public enum EnemyType { Peon, Gasman, Infantry, Sniper, Colonel }
    public enum TargetType { None, Human, Obstacle }
    public enum FacingDirection { East, West }
}
