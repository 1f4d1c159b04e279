/*
 * Writes log records through a LogWriter, tagging each with its level, a user id, the module name
 * and the calling method name. Each level method and Log compare the configured logLevel with the
 * record's level and write only when logLevel is greater than or equal to it, so the user id is
 * looked up only for records that are actually written. Overloads without an IUser take the id
 * from the current authenticated identity via AuthProviderFactory. Overloads with an IUser use its
 * Id, or an empty string when the user is null.
 */
using System;
using OBVITIX.Util;
using OBVITIX.Auth;

namespace OBVITIX.Log
{
    public class Logger
    {
        /// <summary>
        /// No constructor here sets these fields, so writer must be assigned before any record
        /// passes the level check. moduleName goes into every record, while applicationName is not
        /// read by these methods.
        /// </summary>
        internal String applicationName;
        internal String moduleName;
        internal LogLevel logLevel;
        internal LogWriter writer;

        public void Info(String methodName,Object message)
        {
            if (this.logLevel >= LogLevel.INFO )
            {
                String userid = GetCurrentUserId();
                // StringUtil.StringValue turns the message object into text, so callers can pass
                // any object.
                writer.Write(LogLevel.INFO, userid, moduleName, methodName, StringUtil.StringValue(message));
            }
        }
	public void Info(IUser user,String methodName,Object message)
	{
		if(this.logLevel >= LogLevel.INFO)
		{
                	writer.Write(LogLevel.INFO, GetUserId( user ) , moduleName, methodName, StringUtil.StringValue(message));
		}
	}

        public void Error(String methodName, Object message)
        {
            if (this.logLevel >= LogLevel.ERROR)
            {
                String userid = GetCurrentUserId();
                writer.Write(LogLevel.ERROR, userid, moduleName, methodName, StringUtil.StringValue(message));
            }
        }
	public void Error(IUser user,String methodName, Object message)
	{
		if(this.logLevel >= LogLevel.ERROR)
		{
                	writer.Write(LogLevel.ERROR, GetUserId( user ) , moduleName, methodName, StringUtil.StringValue(message));
		}
	}

        public void Fatal(String methodName,Object message)
        {
            if (this.logLevel >= LogLevel.FATAL)
            {
                String userid = GetCurrentUserId();
                writer.Write(LogLevel.FATAL, userid, moduleName, methodName, StringUtil.StringValue(message));
            }
        }
	public void Fatal(IUser user,String methodName, Object message)
	{
		if(this.logLevel >= LogLevel.FATAL)
		{
                	writer.Write(LogLevel.FATAL, GetUserId( user ), moduleName, methodName, StringUtil.StringValue(message));
		}
	}


        public void Warn(String methodName, Object message)
        {
            if (this.logLevel >= LogLevel.WARN)
            {
                String userid = GetCurrentUserId();
                writer.Write(LogLevel.WARN, userid, moduleName, methodName, StringUtil.StringValue(message));
            }
        }
	public void Warn( IUser user, String methodName, Object message)
	{
		if(this.logLevel >= LogLevel.WARN)
		{
                writer.Write(LogLevel.WARN, GetUserId( user ) , moduleName, methodName, StringUtil.StringValue(message));
		}
	}


        public void Debug(String methodName, Object message)
        {
            if (this.logLevel >= LogLevel.DEBUG)
            {
                String userid = GetCurrentUserId();
                writer.Write(LogLevel.DEBUG, userid, moduleName, methodName, StringUtil.StringValue(message));
            }
        }
	public void Debug(IUser user,String methodName, Object message)
	{
		if(this.logLevel >= LogLevel.DEBUG)
		{
                	writer.Write(LogLevel.DEBUG, GetUserId( user ) , moduleName, methodName, StringUtil.StringValue(message));
		}
	}

	
	/// <summary>
	/// Generic form that takes the level as a parameter and applies the same threshold test as the
	/// fixed-level methods.
	/// </summary>
	public void Log(LogLevel level, IUser user , String methodName, object messageObject )
	{

		if(this.logLevel >= level)
		{
                	writer.Write(level, GetUserId( user ) , moduleName, methodName, StringUtil.StringValue(messageObject));
		}
	}
	public void Log(LogLevel level, String methodName, object messageObject )
	{
		if(this.logLevel >= level)
		{
                String userid = GetCurrentUserId();
                writer.Write(level, userid, moduleName, methodName, StringUtil.StringValue(messageObject));
		}
	}

        internal String GetCurrentUserId()
        {
            AuthProvider auth = AuthProviderFactory.GetInstance();
            // An unauthenticated caller gets an empty user id rather than an error.
            if (auth.IsAuthenticated())
            {
                return auth.GetIdentity().User.Id;
            }
            return "";
        }

	internal string GetUserId( IUser user )
	{
		// A null user gives the same empty id that GetCurrentUserId uses for an unauthenticated
		// caller.
		if(user == null)
		{
			return "";
		}
		return user.Id;
	}
    }

}
