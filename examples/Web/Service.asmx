<%@ WebService Language="C#" Class="Example.CalcService" %>
using System;
using System.Web.Services;
using OBVITIX.ErrorHandler;
using OBVITIX.Web.Util;

namespace Example
{
	/// <summary>
	/// W5: 失敗したウェブメソッドは SoapExceptionBuilder で組み立てた SOAP Fault を返す（ログは web.config の SoapExtension）
	/// </summary>
	[WebService(Namespace = "http://example.org/garratia/")]
	public class CalcService : WebService
	{
		[WebMethod]
		public int Divide(int a, int b)
		{
			try
			{
				return a / b;
			}
			catch (Exception ex)
			{
				throw SoapExceptionBuilder.Build(ErrorMessageBuilderFactory.GetInstance(ex));
			}
		}
	}
}
