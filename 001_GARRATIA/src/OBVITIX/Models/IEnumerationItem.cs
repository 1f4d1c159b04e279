using System;

namespace OBVITIX.Models
{
    /// <summary>
    /// 各種列挙エンティティの基底インタフェース。
    /// </summary>
    public interface IEnumerationItem : ICloneable
    {
        /// <summary>
        /// キー
        /// </summary>
        object Id { get; set; }

        /// <summary>
        /// 表示名称
        /// </summary>
        string Name { get; set; }

        bool IsDefault { get; set; }

        /// <summary>
        /// Id is typed object, so == compares references. Compare keys through this method instead.
        /// </summary>
        bool idEqualsTo(object targetId);
    }
}
