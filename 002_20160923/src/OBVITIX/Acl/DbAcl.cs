/*
 * Answers access checks against roles, resources and rules read from the database, loading them
 * lazily on the first IsAllowed call and then handing the decision to the base AccessControl. Each
 * load or user-role query opens a connection by the configured name and closes it in a finally
 * block, dropping the connection object afterwards.
 */
using System;
using System.Collections.Generic;
using OBVITIX.Database;
using OBVITIX.Acl.Models;

namespace OBVITIX.Acl
{
	/// <summary>
	/// Acl from database.
	/// </summary>
	/// Integrated into [Acl] module Database access layer with other objects.
	public class DbAcl : AccessControl
	{
		private Connection connection;
		private bool aclDataLoaded;

		public DbAcl()
		{
			aclDataLoaded = false;
		}

		public override bool IsAllowed(string resourceName, AclPrivilege privilege, IEnumerable<IAclRole> roles)
		{
			try {
				// The flag is set only after a full load succeeds, so a failed load is tried again
				// on the next call.
				if (! aclDataLoaded) loadAclData();
				return base.IsAllowed(resourceName, privilege, roles);
			} finally {
			}
		}

		private void loadAclData()
		{
			try {
				OpenConnection();
				// Roles load before resources and rules, and each collection is filled only while
				// it is still empty.
				if (roleIndex.Count == 0) LoadRoles();
				if (resourceIndex.Count == 0) LoadResources();
				if (rules.Count == 0) LoadRules();
				aclDataLoaded = true;
			} finally {
				CloseConnection();
			}
		}

		private void OpenConnection()
		{
			if (connection == null) {
				connection = ConnectionFactory.GetConnectionByName(config.Connection);
			}

			connection.Open();
		}

		private void CloseConnection()
		{
			connection.Close();
			// Clearing the reference makes the next OpenConnection fetch a new connection by name.
			connection = null;
		}
		
		private void LoadRules()
		{	
            AclRulesModel accessModel = new AclRulesModel(connection);
			rules = new List<IAclRule>();

            List<AclRulesEntity>  list = accessModel.GetAllRules();
			foreach (AclRulesEntity entity in list) {
				rules.Add(entity);
			}
		}

		private void LoadResources()
		{
            AclResourcesModel model = new AclResourcesModel(connection);
            List<AclResourcesEntity> list =model.findAll();
			IAclResource parent;
			foreach (AclResourcesEntity entity in list) {
				// The parent is looked up by name before this entity itself is added to the index.
				parent = FindResourceByName(entity.parentName);
				parent.appendChild(entity);

				// Index.
				resourceIndex.Add(entity.name, entity);
			}
		}

		private void LoadRoles()
		{
            AclRolesModel model = new AclRolesModel(connection);
            List<AclRolesEntity> list = model.findAll();
			IAclRole parent;

			foreach (AclRolesEntity entity in list) {
				parent = FindRoleByName(entity.parentName);
				parent.appendChild(entity);

				// Index.
				roleIndex.Add(entity.name, entity);
			}
		}

		public override List<IAclRole> GetRolesByUser(string loginId)
		{
			try {
				this.OpenConnection();
				AclRolesModel model = new AclRolesModel(connection);

				// Any exception is rethrown unchanged, and the connection is still closed.
				return model.findByUser(loginId);
			} catch (Exception) {
				throw;
			} finally {
				this.CloseConnection();
			}
		}
	}
}
