/*
 * Logs an exception, with argument 3, through the ErrorMessageBuilder that the factory picks for
 * it. The one exception is a SoapException whose detail carries an exception node whose type names
 * ConnectionException; that one is passed over without logging.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using OBVITIX.ErrorHandler;
using OBVITIX.Util;
using OBVITIX.Database;

namespace OBVITIX.Web.ErrorHandler {
    public class SoapErrorHandler {


        public void HandleError(Exception ex) {

            if (ex is SoapException) {
                var faultNode = ((SoapException)ex).Detail;

                // Only SoapExceptions whose detail has an exception child are looked at further;
                // other SOAP faults are logged unchanged.
                if (XmlUtil.NodeExists(faultNode, "exception")) {

                    string type = StringUtil.StringValue(XmlUtil.GetText(faultNode, "exception/type"));
                    string message = StringUtil.StringValue(XmlUtil.GetText(faultNode, "exception/message"));

                    if (type.Equals( typeof(ConnectionException).FullName)) {
                        // ネストした接続エラー
                    } else {
                        ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(ex);
                        builder.WriteLog(3);
                    }

                } else {
                    // いずれにせよ、ここで出力してしまう。
                    ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(ex);
                    builder.WriteLog(3);
                }
            } else {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(ex);
                builder.WriteLog(3);
            }
        }

    }
}
