/*
 * Serializable container holding a single entity prefab reference.
 */
using System;

namespace Mimenia.SDK.Entities
{
    [Serializable]
    public class EntityLevelData
    {
        public EntityBase entityLevelPrefab;
    }
}
