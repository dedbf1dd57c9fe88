using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Rollshot
{
    /// <summary>
    /// The player's saved progress. The level dictionaries are kept serialised, as byte arrays.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public int _lastPlayedLevelIndex;
        public byte[] _LevelsLockStatusBytesArray;
        public byte[] _LevelsStarsBytesArray;
        public bool _hasAdsRemover;
    }

    /// <summary>
    /// Unlocked state by level number.
    /// </summary>
    [Serializable]
    public class DictBool : Dictionary<int, bool>
    {
        public DictBool() { }

        protected DictBool(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Stars won by level number.
    /// </summary>
    [Serializable]
    public class DictInt : Dictionary<int, int>
    {
        public DictInt() { }

        protected DictInt(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
