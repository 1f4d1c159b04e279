/*
 * Holds table-level metadata for an entity: name, schema, catalog, alias, and the column names
 * used for created/modified stamps. It also exposes its field properties as sequences. The base
 * class gets fields and keys from GetFields and GetPrimaryKeys. DefaultEntityProperty instead
 * serves them straight from two public lists and deep-copies them when cloned. UpdateFields,
 * GetUpdateFields and SetDoUpdate all go through Fields(), so they follow whichever source a
 * subclass provides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVITIX.FieldProperties;

namespace OBVITIX.Models
{
   public abstract class EntityProperty : IEntityProperty, ICloneable
   {
      #region プロパティ・フィールド
      /// <summary>
      /// This field is public and is copied by reference in DefaultEntityProperty's copy
      /// constructor.
      /// </summary>
      public Type entityType;
      private string entityName = "";
      private string catalog = "";
      private string schema = "";
      private string alias = "";
      /// <summary>
      /// These four defaults are the column names that IsModifiedAtField and IsCreatedAtField
      /// compare against.
      /// </summary>
      private string modifiedByField = "modified_by";
      private string modifiedAtField = "modified_at";
      private string createdByField = "created_by";
      private string createdAtField = "created_at";

      public virtual string EntityName
      {
         get
         {
            return entityName;
         }
         set
         {
            entityName = value;
         }
      }

      public virtual string Schema
      {
         get
         {
            return schema;
         }
         set
         {
            schema = value;
         }
      }

      public virtual string Catalog
      {
         get
         {
            return catalog;
         }
         set
         {
            catalog = value;
         }
      }


      /// <summary>
      /// Setting the alias rewrites TableName on every field currently returned by Fields(). Fields
      /// added afterwards are not updated.
      /// </summary>
      public virtual string Alias
      {
         set
         {
            alias = value;
            // エイリアスが変更されたため、項目が持つテーブル名も変更する
            foreach (var p in Fields())
            {
               // An empty alias falls back to the entity name. For example, with alias "" and
               // entity "orders", each field gets TableName "orders".
               p.TableName = (alias == "" ? entityName : alias);
            }
         }
         get
         {
            return alias;
         }
      }


      public virtual string FullName
      {
         get
         {
            // Catalog and alias play no part here. For example, schema "dbo" and entity "orders"
            // give "dbo.orders"; an empty schema gives just "orders".
            return (schema == "" ? entityName : schema + "." + entityName);
         }
      }

      public virtual string ModifiedAtField
      {
         get
         {
            return modifiedAtField;
         }
         set
         {
            modifiedAtField = value;
         }
      }

      public virtual string ModifiedByField
      {
         get
         {
            return modifiedByField;
         }
         set
         {
            modifiedByField = value;
         }
      }

      public virtual string CreatedAtField
      {
         get
         {
            return createdAtField;
         }
         set
         {
            createdAtField = value;
         }
      }

      public virtual string CreatedByField
      {
         get
         {
            return createdByField;
         }
         set
         {
            createdByField = value;
         }
      }

      public bool IsModifiedAtField(FieldProperty p)
      {
         return p.FieldName == modifiedAtField;
      }

      public bool IsCreatedAtField(FieldProperty p)
      {
         return p.FieldName == createdAtField;
      }


      #endregion
      #region メソッド

      /// <summary>
      /// SELECT等の問い合わせにかかる項目リスト
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerable<FieldProperty> Fields()
      {
         // The base GetFields returns null, so a subclass must override either GetFields or Fields
         // before this sequence can be enumerated.
         using (IEnumerator<FieldProperty> itr = GetFields())
         {
            while (itr.MoveNext())
            {
               yield return itr.Current;
            }
         }
      }

      /// <summary>
      /// INSERT/UPDATE/DELETEの更新対象となる項目（DoUpdate=trueの項目）リスト
      /// なお、UPDATEの更新対象には主キー項目は含まれない。
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerable<FieldProperty> UpdateFields()
      {
         // The filter tests only the field's DoUpdate flag.
         foreach (var field in Fields())
         {
            if (field.DoUpdate)
               yield return field;
         }
      }

      /// <summary>
      /// 主キー項目リスト
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerable<FieldProperty> PrimaryKeys()
      {
         // The base GetPrimaryKeys yields nothing, so this sequence is empty unless it is
         // overridden.
         using (IEnumerator<FieldProperty> itr = GetPrimaryKeys())
         {
            while (itr.MoveNext())
            {
               yield return itr.Current;
            }
         }
      }

      public virtual IEnumerator<FieldProperty> GetFields()
      {
         return null;
      }

      public virtual IEnumerator<FieldProperty> GetUpdateFields()
      {
         foreach (var field in Fields())
         {
            if (field.DoUpdate)
               yield return field;
         }
      }

      public virtual IEnumerator<FieldProperty> GetPrimaryKeys()
      {
         yield break;
      }

      /// <summary>
      /// This changes the flag on the field objects themselves, so any other holder of the same
      /// instances sees the change too.
      /// </summary>
      public  void SetDoUpdate(bool doUpdate)
      {
         foreach (var field in Fields())
         {
            field.DoUpdate = doUpdate;
         }
      }
      public void SetDoUpdate()
      {
         SetDoUpdate(true);
      }

      /// <summary>
      /// The base class returns null; DefaultEntityProperty overrides this with a deep copy.
      /// </summary>
      public virtual object Clone()
      {
         return null;
      }

      #endregion

   }

   /// <summary>
   /// Serves fields and primary keys directly from two public lists. Primary keys are expected to
   /// be the same instances that also appear in fieldList.
   /// </summary>
   public class DefaultEntityProperty : EntityProperty
   {
      public List<FieldProperty> fieldList = new List<FieldProperty>();
      public List<FieldProperty> primaryKeyList = new List<FieldProperty>();

      public DefaultEntityProperty()
         : base()
      {
      }

      public DefaultEntityProperty(DefaultEntityProperty original)
         : base()
      {
         // At this point fieldList is still empty and EntityName has not been copied yet, so the
         // Alias setter's table-name loop touches no fields.
         Alias = original.Alias;
         CreatedAtField = original.CreatedAtField;
         CreatedByField = original.CreatedByField;
         ModifiedAtField = original.ModifiedAtField;
         ModifiedByField = original.ModifiedByField;
         Catalog = original.Catalog;
         EntityName = original.EntityName;
         entityType = original.entityType;
         foreach (FieldProperty f in original.fieldList)
         {
            // Each field is cloned, and the key list is rebuilt from the original field's
            // IsPrimaryKey flag. It is not rebuilt from original.primaryKeyList, so both lists
            // share the new instances.
            FieldProperty newF = f.Clone() as FieldProperty;
            fieldList.Add(newF);
            if (f.IsPrimaryKey)
               primaryKeyList.Add(newF);
         }
         Schema = original.Schema;
      }

      public override IEnumerable<FieldProperty> Fields()
      {
         return fieldList;
      }

      public override IEnumerable<FieldProperty> PrimaryKeys()
      {
         return primaryKeyList;
      }

      public override object Clone()
      {
         return new DefaultEntityProperty(this);
      }

      public FieldProperty this[string fieldName]
      {
         get
         {
            return find(fieldName);
         }
      }

      private FieldProperty find(string name)
      {
         // List.Find returns the first field with that exact name, or null if there is none.
         return fieldList.Find(field => field.FieldName == name);
      }
   }
}
