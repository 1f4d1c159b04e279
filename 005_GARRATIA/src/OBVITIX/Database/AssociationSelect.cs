/*
 * Builds a SELECT over a base entity with LEFT JOINs to its to-one and to-many associations, then
 * turns the flat result rows back into entity objects with nested references. Callers chain from,
 * associate, optional select overloads and setCriteria, then call getCommand, query, queryAsEntity
 * or mapToEntity. Each of the first three re-runs buildCommand, which feeds the shared
 * SelectCommandBuilder. Joining and mapping both recurse through child associations and stop at
 * associationDepth. Reflection lookups made while mapping are cached per entity type in four
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using OBVITIX.Database.CommandBuilder;
using OBVITIX.FieldProperties;
using OBVITIX.Models;

namespace OBVITIX.Database
{
	/// <summary>
	/// TEntity needs a parameterless constructor because mapToEntity creates one entity per result
	/// row.
	/// </summary>
	public class AssociationSelect<TEntity> where TEntity : Entity, new()
	{
		// プロパティ
		private Connection connection;
		private EntityProperty baseEntityProperty;
		/// <summary>
		/// Associations registered by associate, split by multiplicity; to-one ones are mapped once
		/// per key group, to-many ones on every row of the group.
		/// </summary>
		private List<Association> associationsToOne;
		private List<Association> associationsToMany;
		private Command command;
		private Criteria criteria;
		/// <summary>
		/// Reflection caches keyed from the type's full name (plus '#' and the member name); a
		/// failed lookup stores null, so later calls return null without searching again.
		/// </summary>
		private Dictionary<string, PropertyInfo> referenceFieldProperty;
		private Dictionary<string, Type> referenceFieldListType;
		private Dictionary<string, MethodInfo> mapMethod;
		private Dictionary<string, ConstructorInfo> constructors;
		private Type baseEntityType;
		private SelectCommandBuilder commandBuilder;
		/// <summary>
		/// Level 1 is the associations passed to associate, and children are followed while the
		/// incremented depth stays at or below this value; 0 makes mapToEntity skip association
		/// mapping, though buildCommand still joins level 1.
		/// </summary>
		public int associationDepth = 2;
		/// <summary>
		/// Stays true until any select overload is called; while true, buildCommand and buildJoin
		/// add every field of the base table and of each joined table.
		/// </summary>
		private bool columnRequired = true;

		// コンストラクタ/初期化
		public AssociationSelect()
		{
			// Uses the connection registered under the name "default".
			this.connection = ConnectionFactory.GetConnectionByName("default");
			initialize();
		}
		public AssociationSelect(Connection connection)
		{
			this.connection = connection;
			initialize();
		}
		private void initialize()
		{
			this.baseEntityProperty = null;
			this.associationsToOne = new List<Association>();
			this.associationsToMany = new List<Association>();
			this.referenceFieldProperty = new Dictionary<string, PropertyInfo>();
			this.referenceFieldListType = new Dictionary<string, Type> ();
			this.mapMethod = new Dictionary<string, MethodInfo>();
			this.constructors = new Dictionary<string, ConstructorInfo>();
			this.criteria = new Criteria();

			// The builder takes this instance's connection, so connection must be set before
			// initialize runs, as both constructors do.
			this.commandBuilder = new SelectCommandBuilder(this.connection);
		}


		// インスタンスメソッド
		public AssociationSelect<TEntity> from(EntityProperty property)
		{
			// Must be called before any build or mapping method, since they all read
			// baseEntityProperty.
			this.baseEntityProperty = property;
			this.baseEntityType = this.baseEntityProperty.entityType;
			return this;
		}

		public AssociationSelect<TEntity> associate(params Association[] associations)
		{
			if (associations == null)
				return this;

			foreach(var association in associations)
			{
				// Associations with any other multiplicity value are ignored.
				switch (association.multiplicity)
				{
					case Association.Multiplicity.TO_ONE: this.associationsToOne.Add(association); break;
					case Association.Multiplicity.TO_MANY: this.associationsToMany.Add(association); break;
				}
			}
			return this;
		}
		public AssociationSelect<TEntity> select(string column)
		{
			this.commandBuilder.select(column);
			// Any explicit column turns off the automatic full column lists for the base and
			// joined tables.
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> select(IEnumerable<string> columns)
		{
			this.commandBuilder.select(columns);
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> select(string column, string alias)
		{
			this.commandBuilder.select(column, alias);
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> select(FieldProperty column)
		{
			this.commandBuilder.select(column);
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> select(FieldProperty column, string alias)
		{
			this.commandBuilder.select(column, alias);
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> select(IEnumerable<FieldProperty> columns)
		{
			this.commandBuilder.select(columns);
			this.columnRequired = false;
			return this;
		}
		public AssociationSelect<TEntity> setCriteria(Criteria criteria)
		{
			// Replaces the criteria created in initialize rather than merging with it.
			this.criteria = criteria;
			return this;
		}

		public Command getCommand ()
		{
			this.buildCommand();
			return this.command;
		}

		public DataSet query()
		{
			this.buildCommand();
			return this.command.ExecuteQuery();
		}

		public List<TEntity> queryAsEntity ()
		{
			buildCommand();
			DataSet result = command.ExecuteQuery();
			// Mapping here goes through AssociationMapper with the same association lists and base
			// table metadata, not through mapToEntity.
			AssociationMapper<TEntity> mapper = new AssociationMapper<TEntity>();
			mapper.add(associationsToOne.ToArray());
			mapper.add(associationsToMany.ToArray());
			mapper.baseTableProperty = baseEntityProperty;

			return mapper.map (result);
		}

		/// <summary>
		/// Reads only the first table and treats a run of adjacent rows with equal primary keys as
		/// one entity; for keys 1,1,2 the list gets two entities, and entity 1 receives to-many
		/// children from both of its rows.
		/// </summary>
		public List<TEntity> mapToEntity(DataSet original)
		{
			List<TEntity> entityList = new List<TEntity> ();
			DataRowCollection rows = original.Tables [0].Rows;

			// Column prefix for the base entity: its alias, or its entity name when the alias is
			// empty.
			string baseAlias = this.baseEntityProperty.Alias;
			if (baseAlias == "") baseAlias = this.baseEntityProperty.EntityName;

			Type baseEntityType = typeof(TEntity);
			TEntity lastEntity = null;
			TEntity currentEntity = null;
			TEntity lastEntityMapped = null;
			foreach (DataRow row in rows)
			{
				currentEntity = new TEntity();
				currentEntity.Map (row, baseAlias);

				//主キーが変わっていない場合はスキップ
				if (!this.keyEquals(currentEntity, lastEntity))
				{
					// lastEntityMapped stays the group's first entity, so later rows with the same
					// key attach their children to it.
					lastEntityMapped = currentEntity;
					entityList.Add(lastEntityMapped);

					//TO_ONEだけここでどんどん更新
					if (this.associationDepth > 0)
					{
						foreach (var association in this.associationsToOne)
							this.mapAssociation(lastEntityMapped, association, row, 1);
					}
				}

				//TO_MANYは同一主キーがある間書き換え
				if (this.associationDepth > 0)
				{
					foreach (var association in this.associationsToMany)
						this.mapAssociation(lastEntityMapped, association, row, 1);
				}

				lastEntity = currentEntity;
			}

			return entityList;
		}
		/// <summary>
		/// True only when both entities are non-null, the base entity has at least one primary key,
		/// and every key value is equal by Equals; with no primary keys every row becomes its own
		/// entity.
		/// </summary>
		private bool keyEquals(TEntity entity1, TEntity entity2)
		{
			if (entity1 == null) return false;
			if (entity2 == null) return false;

			bool _equals = true;
			bool exists = false;
			foreach(FieldProperty column in this.baseEntityProperty.PrimaryKeys ())
			{
				exists = true;

				var value1 = entity1.GetValue(column.FieldName);
				var value2 = entity2.GetValue(column.FieldName);
				
				if (!value1.Equals(value2))
				{
					_equals = false;
					break;
				}
			}
			return _equals && exists;
		}
		/// <summary>
		/// Configures the shared builder in order: source table, default columns, joins for to-one
		/// then to-many associations, and criteria; the resulting command is bound to this
		/// instance's connection.
		/// </summary>
		private void buildCommand()
		{
			this.commandBuilder.from(this.baseEntityProperty);
			if (this.columnRequired)
			{
				this.commandBuilder.select(this.baseEntityProperty.Fields());
			}

			foreach (Association association in this.associationsToOne)
			{
				this.buildJoin(this.commandBuilder, association, 1);
			}
			foreach (Association association in this.associationsToMany)
			{
				this.buildJoin(this.commandBuilder, association, 1);
			}

			this.commandBuilder.setCriteria(this.criteria);
			this.command = this.commandBuilder.getCommand();
			this.command.SetConnection(this.connection);
		}
		/// <summary>
		/// With associationDepth 2, a top-level call at depth 1 joins, then recurses at depth 2;
		/// those children join but stop, so grandchildren are not joined.
		/// </summary>
		private void buildJoin(SelectCommandBuilder builder, Association association, int depth)
		{
			if (this.columnRequired)
			{
				this.commandBuilder.select(association.baseTable.Fields());
			}

			string baseTable = association.baseTable.FullName;
			string baseTableAlias = association.baseTable.Alias;
			// The join target falls back to the full table name when no alias is set.
			if (baseTableAlias == "") baseTableAlias = baseTable;

			builder.joinLeft(baseTable, baseTableAlias, association.conditions.ToArray());

			depth++;
			if (depth > this.associationDepth) return;

			foreach (Association childAssociation in association.associationsToOne)
			{
				this.buildJoin(builder, childAssociation, depth);
			}

			foreach (Association childAssociation in association.associationsToMany)
			{
				this.buildJoin(builder, childAssociation, depth);
			}
		}
		private PropertyInfo findReferenceFieldProperty(Type entityType, String propertyName)
		{
			string key = entityType.FullName + "#" + propertyName;
			if (this.referenceFieldProperty.ContainsKey(key))
			{
				return this.referenceFieldProperty[key];
			}
			else
			{
				PropertyInfo property = entityType.GetProperty(propertyName);
				this.referenceFieldProperty[key] = property;
				return property;
			}
		}
		private MethodInfo findMapMethod (Type entityType)
		{
			string key = entityType.FullName + "#Map";
			if (this.mapMethod.ContainsKey(key))
			{
				return this.mapMethod[key];
			}
			else
			{
				// Only a Map(DataRow, string) overload is found; otherwise null is cached and
				// objects are left unmapped.
				MethodInfo method = entityType.GetMethod("Map", new Type[] { typeof(DataRow), typeof(string) });
				this.mapMethod[key] = method;
				return method;
			}
		}
		private ConstructorInfo findConstructor(Type entityType)
		{
			string key = entityType.FullName;
			if (this.constructors.ContainsKey(key))
			{
				return this.constructors[key];
			}
			else
			{
				// Parameterless constructor only; null when the type has none.
				ConstructorInfo constructor = entityType.GetConstructor(new Type[0]);
				this.constructors[key] = constructor;
				return constructor;
			}
		}
		/// <summary>
		/// Returns the non-generic IList interface when the property's type implements it,
		/// otherwise null; a missing property also yields null, which this cache does not store.
		/// </summary>
		private Type findReferenceFieldListType(Type entityType, String propertyName)
		{
			string key = entityType.FullName + "#" + propertyName;
			if (this.referenceFieldListType.ContainsKey(key))
			{
				return this.referenceFieldListType[key];
			}
			else
			{
				PropertyInfo propertyInfo = this.findReferenceFieldProperty(entityType, propertyName);
				if (propertyInfo == null) return null;

				Type listType = propertyInfo.PropertyType.GetInterface("System.Collections.IList");
				this.referenceFieldListType[key] = listType;
				return listType;
			}
		}

		/// <summary>
		/// Builds the associated entity from the same row and stores it in the property named by
		/// reference.name. List properties are created with their parameterless constructor when
		/// null and then appended to through IList.Add; other properties are assigned directly.
		/// </summary>
		private void mapAssociation(Entity entity, Association reference, DataRow row, int depth)
		{
			//assocation定義のentityが存在する場合は、こちらを優先する
			Entity referenceEntity;
			if (reference.createEntity != null)
			{
				// The delegate receives the raw Alias, without the entity-name fallback that
				// createAssociationObject applies.
				referenceEntity = reference.createEntity.Invoke(row, reference.baseTable.Alias);
			}
			else
			{
				referenceEntity = this.createAssociationObject(reference, row);
			}
			// Null or empty entities are neither stored nor descended into.
			if (referenceEntity != null && !referenceEntity.isEmpty())
			{
				PropertyInfo referenceProperty = this.findReferenceFieldProperty(entity.GetType(), reference.name);
				// When the property is missing nothing is stored, but children are still mapped
				// into the detached entity.
				if (referenceProperty != null)
				{
					Type referenceListType = this.findReferenceFieldListType(entity.GetType(), reference.name);
					if (referenceListType != null)
					{
						object referenceObject = referenceProperty.GetValue(entity, null);
						if (referenceObject == null)
						{
							referenceObject = Activator.CreateInstance(referenceProperty.PropertyType);
							referenceProperty.SetValue(entity, referenceObject, null);
						}
						referenceListType.InvokeMember("Add", BindingFlags.InvokeMethod, null, referenceObject, new object[] { referenceEntity });
					}
					else
					{
						referenceProperty.SetValue(entity, referenceEntity, null);
					}
				}

				// Same cutoff as buildJoin, so mapping goes no deeper than the joins.
				depth++;
				if (depth > this.associationDepth) return;

				foreach(Association childAssociation in reference.associationsToOne)
				{
					this.mapAssociation(referenceEntity, childAssociation, row, depth);
				}

				foreach(Association childAssociation in reference.associationsToMany)
				{
					this.mapAssociation(referenceEntity, childAssociation, row, depth);
				}

			}
		}

		/// <summary>
		/// Returns null when the association's table has no entity type or that type has no
		/// parameterless constructor; columns are read with the alias, or with the entity name when
		/// the alias is empty.
		/// </summary>
		private Entity createAssociationObject(Association reference, DataRow row)
		{
			if (reference.baseTable.entityType != null)
			{
				string alias = reference.baseTable.Alias;
				if (alias == "") alias = reference.baseTable.EntityName;

				ConstructorInfo constructor = findConstructor(reference.baseTable.entityType);
				if (constructor == null) return null;

				object memberObject = constructor.Invoke(null);
				MethodInfo mapMethod = findMapMethod(reference.baseTable.entityType);
				if (mapMethod != null)
				{
					mapMethod.Invoke(memberObject, new object[] { row, alias });
				}
				// as yields null if the created object is not an Entity.
				return memberObject as Entity;
			}
			return null;
		}

	}
}
