/*
 * Turns the flat rows of a joined query result into a tree of entities. Each run of adjacent rows
 * that share the base table's primary key becomes one TEntity, and its to-one and to-many
 * associations fill reference properties from those same rows. map drives one row cursor
 * (rowEnumerator, currentRow, endOfRows), and mapToOne, mapToMany and doNextAssociation share it
 * and advance it recursively. Each of them returns how many rows it has already stepped over, so
 * the caller knows whether it still has to step itself. Columns are read as alias + "__" + field
 * name, and reflection lookups are cached per mapper instance, null results included.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using OBVITIX.Models;

namespace OBVITIX.Database
{
    /// <summary>
    /// this class do mapping association between entities.
    /// </summary>
    public class AssociationMapper<TEntity> where TEntity:Entity, new()
    {
        /// <summary>
        /// Describes the root table. Its alias (or its entity name when the alias is empty)
        /// prefixes the columns read for TEntity, and its primary keys decide which rows belong to
        /// the same root entity. It must be set before map is called, because map dereferences it
        /// at once.
        /// </summary>
        public EntityProperty baseTableProperty;

        /// <summary>
        /// add fills these two lists by multiplicity; for every root entity, map walks the to-one
        /// list before the to-many list.
        /// </summary>
        public List<Association> associationsToMany;

        public List<Association> associationsToOne;

        /// <summary>
        /// Cursor over the rows of the first table of the DataSet given to map. map replaces it on
        /// every call, so the cursor state belongs to one map call at a time.
        /// </summary>
        private IEnumerator rowEnumerator;

        /// <summary>
        /// The row every mapping step reads; only seekNext moves it.
        /// </summary>
        private DataRow currentRow;

        private DataRow previousRow;

        /// <summary>
        /// seekNext sets this when MoveNext finds no further row; currentRow then keeps the last
        /// row instead of becoming null.
        /// </summary>
        private bool endOfRows;


        #region reflection cache

        /// <summary>
        /// Keyed "TypeFullName#propertyName". A null PropertyInfo is stored as well, so a missing
        /// property is looked up only once.
        /// </summary>
        private Dictionary<string, PropertyInfo> referenceFieldProperty = new Dictionary<string, PropertyInfo>();

        /// <summary>
        /// Holds the IList interface type of a reference property, or null when the property is not
        /// a list; getListType and findReferenceFieldListType both use it.
        /// </summary>
        private Dictionary<string, Type> referenceFieldListType = new Dictionary<string, Type>();

        /// <summary>
        /// Keyed "TypeFullName#Map"; it caches the Map(DataRow, string) method, or null when the
        /// type has none.
        /// </summary>
        private Dictionary<string, MethodInfo> mapMethod = new Dictionary<string, MethodInfo>();

     
        /// <summary>
        /// Keyed by type full name; it caches the parameterless constructor, or null.
        /// </summary>
        private Dictionary<string, ConstructorInfo> constructors = new Dictionary<string, ConstructorInfo>();
        #endregion 

        /// <summary>
        /// constructor
        /// </summary>
        public AssociationMapper()
        {
            associationsToMany = new List<Association>();
            associationsToOne = new List<Association>();
        }

       /// <summary>
        /// Add association objects
       /// </summary>
        public AssociationMapper<TEntity> add(params Association[] associations)
        {
            foreach (Association reference in associations)
            {
                // An association whose multiplicity is neither TO_ONE nor TO_MANY is dropped
                // without notice; the method returns this for chaining.
                if (reference.multiplicity == Association.Multiplicity.TO_ONE)
                {
                    associationsToOne.Add(reference);
                }
                else if (reference.multiplicity == Association.Multiplicity.TO_MANY)
                {
                    associationsToMany.Add(reference);
                }
            }
            return this;
        }

        /// <summary>
        /// Rows of one root entity must be adjacent, because grouping only compares each row with
        /// the row where the group started; rows with the same key that are split apart become
        /// separate entities.
        /// </summary>
        public virtual List<TEntity> map(DataSet data)
        {
            string baseTableAlias = baseTableProperty.Alias;
            // An empty alias falls back to the entity name; keyEquals, isEmpty and
            // createAssociationObject apply the same rule.
            if (baseTableAlias == "") baseTableAlias = baseTableProperty.EntityName;
            
            List<TEntity> resultList = new List<TEntity>();
            
            currentRow = null;
            previousRow = null;
            rowEnumerator = data.Tables[0].Rows.GetEnumerator();
            // Moves onto the first row. On an empty table endOfRows becomes true and the method
            // returns an empty list.
            seekNext(0);
            previousRow = currentRow;
            while (!endOfRows)
            {
                TEntity entity = new TEntity();
                
                entity.Map( currentRow, baseTableAlias);

                // Counts rows that association mapping has already consumed. A nonzero value means
                // the cursor already stands on the first row of the next root entity.
                int seek = 0;

                // do mapping for association relations
                if (associationsToOne.Count > 0)
                    foreach (Association association in associationsToOne)
                    {
                        // To-one associations read the current row before any to-many mapping
                        // moves the cursor away from it.
                        seek += mapToOne(baseTableProperty, entity, association);
                    }

                if (associationsToMany.Count > 0)
                    foreach (Association association in associationsToMany)
                    {
                        seek += mapToMany(baseTableProperty, entity, association);
                    }

                resultList.Add(entity);

                // Example: root keys 1,1,2 with one to-many association. mapToMany consumes rows 1
                // and 2 and returns 2, so this call does not move, and the next pass starts on row
                // 3 with key 2. When seek is 0, this call steps one row.
                seekNext(seek);

                
            }


            return resultList;
        }

        private bool isNull(object value)
        {
            if (value == null)
            {
                return true;
            }
            else if (value == DBNull.Value)
            {
                return true;
            }
            else return false;
        }

       /// <summary>
       /// Check if the two datarow has the same table key.
       /// </summary>
       /// <param name="property"> Entity Property object </param>
       /// <param name="current"> current data row </param>
       /// <param name="previous"> previous data row</param>
       /// <returns> true if it is the same key </returns>
        public virtual bool keyEquals( EntityProperty property, DataRow current, DataRow previous )
        {
            string baseTableAlias = property.Alias;
            if (baseTableAlias == "") baseTableAlias = property.EntityName;

            if (current == null) return false;
            if (previous == null) return false;

            bool result = true;
            bool hasPrimaryKeys = false;

            object v1, v2;

            // Every primary key column must be non-null (neither null nor DBNull) in both rows and
            // the values must be equal. A table with no primary keys yields false, so its rows
            // never group together. Example: alias "o" with key Id reads column "o__Id".
            foreach( FieldProperties.FieldProperty fp in property.PrimaryKeys() )
            {
                hasPrimaryKeys = true;

                v1 = current[baseTableAlias + "__" + fp.FieldName];
                v2 = previous[baseTableAlias + "__" + fp.FieldName];

                if (isNull(v1))
                {
                    result = false;
                    break;
                }

                if (isNull(v2))
                {
                    result = false;
                    break;
                }

                if (!v1.Equals(v2))
                {
                    result = false;
                    break;
                }
            }

            return result & hasPrimaryKeys;
        }

        public virtual bool isEmpty(EntityProperty property, DataRow row)
        {
            string baseTableAlias = property.Alias;
            if (baseTableAlias == "") baseTableAlias = property.EntityName;

            bool result = true;
            bool hasPrimaryKeys = false;

            object value;

            foreach (FieldProperties.FieldProperty fp in property.PrimaryKeys())
            {
                hasPrimaryKeys = true;

                value = row[baseTableAlias + "__" + fp.FieldName];

                if (isNull(value))
                {
                    continue;
                }
                else
                {
                    result = false;
                    break;
                }
            }

            return result & hasPrimaryKeys;
        }

        public virtual int mapToOne(EntityProperty entityProperty, Entity entity, Association reference)
        {
            // When the referenced side is empty, the property is left untouched and 0 signals that
            // no row was consumed.
            if (isEmpty(reference.baseTable, currentRow)) return 0;

            PropertyInfo pi = findReferenceFieldProperty(entity.GetType(), reference.name);

            if (pi == null)
            {
                return 0;
            }

            Entity referenceEntity = null;

            // The delegate receives Alias exactly as stored, without the EntityName fallback that
            // createAssociationObject applies.
            if (reference.createEntity != null)
            {
                referenceEntity = reference.createEntity(currentRow, reference.baseTable.Alias );
            }
            else
            {
                referenceEntity = createAssociationObject(reference, currentRow);
            }

            // Nested associations of the referenced entity map from the same row. Their seek count
            // is passed back up so that no caller steps over a row a second time.
            int seek = doNextAssociation(referenceEntity, reference);

            setReferenceEntity( entity, pi, referenceEntity );

            return seek;

         }

        /// <summary>
        /// Collects children from consecutive rows for as long as the parent key matches the key on
        /// the row where the call began (lastRow). The return value is the number of rows stepped
        /// over; 0 means nothing was collected and the cursor has not moved.
        /// </summary>
        public virtual int mapToMany(EntityProperty entityProperty, Entity entity, Association reference)
        {
            PropertyInfo pi = findReferenceFieldProperty(entity.GetType(), reference.name);

            if (pi == null)
            {
                return 0;
            }

            int total = 0;

            DataRow lastRow = currentRow;
            
            while (!endOfRows)
            {
                // A row without a child key ends the collection without consuming the row.
                if (isEmpty(reference.baseTable, currentRow)) { break; }

                int seek = 0;

                // On the first pass the row is compared with itself, so this fails there only when
                // the parent key is null or the parent has no primary keys.
                if (!keyEquals(entityProperty, currentRow, lastRow))
                {
                    break;
                }
                Entity referenceEntity = null;

                if (reference.createEntity != null)
                {
                    referenceEntity = reference.createEntity(currentRow, reference.baseTable.Alias);
                }
                else
                {
                    referenceEntity = createAssociationObject(reference, currentRow);
                }

                seek += doNextAssociation(referenceEntity, reference);

                setReferenceEntity(entity, pi, referenceEntity);

                // When nested mapping did not move the cursor, seekNext advances one row and adds
                // 1; otherwise it adds the nested count without moving again. Past the last row,
                // endOfRows ends this loop and the loop in map.
                total += seekNext(seek);
            }
            return total;
        }

        private int doNextAssociation(Entity referenceEntity, Association reference)
        {
            // Passes reference.baseTable on as the parent property, so nested to-many children
            // group on the referenced entity's key and not on the root's key.
            int total = 0;

            foreach (Association association in reference.associationsToOne)
            {
                total += mapToOne(reference.baseTable, referenceEntity, association);
            }


            foreach (Association association in reference.associationsToMany)
            {
                total += mapToMany(reference.baseTable, referenceEntity, association);
            }
            return total;
        }


        public virtual int seekNext(int seek)
        {
            // Treats seek as a flag. 0 means the cursor has not moved yet, so it advances one row
            // and returns 1; any other value is returned unchanged and the cursor stays. Example:
            // seekNext(0) moves and returns 1, while seekNext(2) returns 2 without moving.
            if (seek == 0)
            {
                endOfRows = !rowEnumerator.MoveNext();

                if (!endOfRows)
                {
                    previousRow = currentRow;
                    currentRow = rowEnumerator.Current as DataRow;
                }
                seek++;    
            }
            
            return seek;
        }

        public virtual void setReferenceEntity(Entity entity, PropertyInfo pi, Entity referenceEntity)
        {
            // A property whose type implements IList is treated as a collection. A null list is
            // created through the type's parameterless constructor and stored, and then Add is
            // invoked on it. Any other property is assigned directly, so a later to-one value
            // replaces an earlier one.
            Type listType = getListType(pi);

            if (listType != null)
            {
                object list = pi.GetValue(entity, null);

                if (list == null)
                {
                    list = Activator.CreateInstance(pi.PropertyType);
                    pi.SetValue(entity, list, null);
                }

                listType.InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, list, new object[] { referenceEntity });

            }
            else
            {
                pi.SetValue(entity, referenceEntity, null);
            }
        }

        public virtual Entity createAssociationObject(Association reference, DataRow row)
        {
            // Returns null when the association has no entity type or the type has no public
            // parameterless constructor. When Map(DataRow, string) is missing, the new entity
            // comes back without its fields filled.
            if (reference.baseTable.entityType != null)
            {
                string baseTableAlias = reference.baseTable.Alias;
                if (baseTableAlias == "") baseTableAlias = reference.baseTable.EntityName;

                ConstructorInfo constructor = findConstructor(reference.baseTable.entityType);

                if (constructor == null) return null;

                Entity associatedEntity = constructor.Invoke(null) as Entity;

                MethodInfo mMethod = findMapMethod(reference.baseTable.entityType);

                if (mMethod != null)
                {
                    mMethod.Invoke(associatedEntity, new object[] { row, baseTableAlias });
                }
                return associatedEntity;
            }
            else return null;
        }

        private PropertyInfo findReferenceFieldProperty(Type entityType, string propertyName)
        {
            string key = entityType.FullName + "#" + propertyName;

            if (referenceFieldProperty.ContainsKey(key))
            {
                return referenceFieldProperty[key];
            }
            else
            {
                PropertyInfo pi = entityType.GetProperty(propertyName);
                referenceFieldProperty[key] = pi;
                return pi;
            }
        }

        private MethodInfo findMapMethod(Type entityType)
        {
            string key = entityType.FullName + "#Map" ;

            if (mapMethod.ContainsKey(key))
            {
                return mapMethod[key];
            }
            else
            {
                // Matches only a public Map method whose parameters are exactly (DataRow, string).
                MethodInfo mi = entityType.GetMethod("Map", new Type[]{typeof(DataRow), typeof(string)});
                mapMethod[key] = mi;
                return mi;
            }
        }

        private ConstructorInfo findConstructor(Type entityType)
        {
            string key = entityType.FullName;

            if (constructors.ContainsKey(key))
            {
                return constructors[key];
            }
            else
            {
                // An empty type array selects the public parameterless constructor; null is cached
                // when there is none.
                ConstructorInfo ci = entityType.GetConstructor(new Type[0]);

                constructors[key] = ci;

                return ci;
            }
        }

        private Type findReferenceFieldListType(Type entityType, string propertyName)
        {
            string key = entityType.FullName + "#" + propertyName;

            if (referenceFieldListType.ContainsKey(key))
            {
                return referenceFieldListType[key];
            }
            else
            {
                PropertyInfo pi = findReferenceFieldProperty(entityType, propertyName);

                if (pi == null) return null;

                Type listType = pi.PropertyType.GetInterface("System.Collections.IList");

                referenceFieldListType[key] = listType;

                return listType;
            }
        }


        private Type getListType(PropertyInfo pi)
        {
            // The key is built from the declaring type and the property name, in the same "#" form
            // the other caches use.
            string key = pi.DeclaringType.FullName + "#" + pi.Name;

            if (referenceFieldListType.ContainsKey(key))
            {
                return referenceFieldListType[key];
            }
            else
            {
                Type listType = pi.PropertyType.GetInterface("System.Collections.IList");

                referenceFieldListType[key] = listType;

                return listType;
            }
        }
    }
}
