// Replacement for the Grid Framework asset (written here, not the asset's code): rectangular-grid
// math for the members the game calls. Grid coordinates are (world - grid origin) / spacing per
// axis; cell centres lie at whole numbers + 0.5.
using UnityEngine;

namespace GridFramework.CustomGrids
{
    public class RectGrid : MonoBehaviour
    {
        public enum CoordinateSystem { Grid, World }

        public Vector3 Spacing = Vector3.one;

        public Vector3 WorldToGrid(Vector3 worldPoint)
        {
            Vector3 offset = worldPoint - transform.position;
            return new Vector3(offset.x / Spacing.x, offset.y / Spacing.y, offset.z / Spacing.z);
        }

        public Vector3 GridToWorld(Vector3 gridPoint)
            => transform.position + new Vector3(gridPoint.x * Spacing.x, gridPoint.y * Spacing.y, gridPoint.z * Spacing.z);
    }
}

namespace GridFramework.Renderers.Rectangular
{
    /// <summary>The box of the grid that is drawn, in grid coordinates.</summary>
    public class Parallelepiped : MonoBehaviour
    {
        public Vector3 From;
        public Vector3 To;
    }
}

namespace GridFramework.Extensions.Nearest
{
    using GridFramework.CustomGrids;

    public static class Rectangular
    {
        /// <summary>The centre of the cell that holds the point: floor + 0.5 per axis in grid units.</summary>
        public static Vector3 NearestCell(RectGrid grid, Vector3 point, RectGrid.CoordinateSystem system)
        {
            Vector3 g = grid.WorldToGrid(point);
            var cell = new Vector3(Mathf.FloorToInt(g.x) + 0.5f, Mathf.FloorToInt(g.y) + 0.5f, Mathf.FloorToInt(g.z) + 0.5f);
            return system == RectGrid.CoordinateSystem.Grid ? cell : grid.GridToWorld(cell);
        }
    }
}

namespace GridFramework.Extensions.Align
{
    using GridFramework.CustomGrids;

    public static class Align
    {
        public static class Rectangular
        {
            /// <summary>Moves the transform to the centre of its nearest cell.</summary>
            public static void AlignTransform(RectGrid grid, Transform transform)
                => transform.position = Nearest.Rectangular.NearestCell(grid, transform.position, RectGrid.CoordinateSystem.World);
        }
    }
}
