/*
 * Describes an entity's mapping metadata: name, schema, the names of its created-at and
 * modified-at fields, and its FieldProperty sets of all fields, primary keys and update fields as
 * sequences or enumerators, with tests for the two stamp fields.
 */
using System.Collections.Generic;
using System.Collections;

using OBVITIX.FieldProperties;
using OBVITIX.Models;

namespace OBVITIX.Models
{
    /// <summary>
    /// プロパティ情報の基底クラスのインターフェース。
    /// </summary>
    public interface IEntityProperty
    {
        string EntityName { get; set; }
        string Schema { get; set; }
        string ModifiedAtField { get; set; }
        string CreatedAtField { get; set; }
        IEnumerable<FieldProperty> Fields();
        IEnumerable<FieldProperty> PrimaryKeys();
        IEnumerable<FieldProperty> UpdateFields();
        IEnumerator<FieldProperty> GetFields();
        IEnumerator<FieldProperty> GetPrimaryKeys();
        IEnumerator<FieldProperty> GetUpdateFields();
        bool IsModifiedAtField(FieldProperty p);
        bool IsCreatedAtField(FieldProperty p);
    }
    
}
