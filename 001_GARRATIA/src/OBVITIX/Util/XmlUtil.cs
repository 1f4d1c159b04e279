/*
 * Reads values out of XML DOM nodes. The text, integer, decimal and boolean readers each take a
 * node, or a node plus an XPath evaluated against it. The strict forms throw an Exception with
 * message ERR_ELEMENT_NOT_FOUND when the node or the path target is missing, and the Optional
 * forms return a default instead. Text extraction always goes through GetText, which uses FixNode
 * to pick the child that carries the value. Failures inside the try blocks are logged through
 * ErrorMessageBuilderFactory and rethrown, except in LoadXml, which logs and returns null.
 */
using System;
using System.Xml;
using OBVITIX.ErrorHandler;
using OBVITIX.Validators;

namespace OBVITIX.Util
{
    public class XmlUtil
    {
        public static XmlDocument LoadXml(string xmlString)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // Malformed input, and also null, makes XmlDocument.LoadXml throw. The catch logs
                // the exception and the method returns null, so callers check the result for null
                // instead of catching.
                document.LoadXml(xmlString);

                return document;
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
            }

            return null;
        }

        public static bool NodeExists(System.Xml.XmlNode node, string path)
        {
            // An invalid XPath expression throws from SelectNodes and is not caught here; a valid
            // one with no match returns false.
            XmlNodeList list = node.SelectNodes(path);
            
            if (list == null) return false;
            if (list.Count == 0) return false;

            return true;
        }

        public static string GetText(XmlNode node)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }

            try
            {
                string validString = "";

                // Examples: <a>x</a> has one text child, so the result is x. <a>x<![CDATA[y]]></a>
                // has two children and the CDATA child wins, giving y and dropping x.
                // <a><b>1</b><b>2</b></a> has no CDATA child, so the element itself is kept and
                // InnerText gives 12. An empty <a/> gives the empty string.
                XmlNode checkNode = FixNode(node);
                switch (checkNode.NodeType)
                {
                    case XmlNodeType.CDATA:
                        validString = checkNode.Value;
                        break;
                    case XmlNodeType.Text:
                        validString = checkNode.Value;
                        break;
                    case XmlNodeType.Attribute:
                        validString = checkNode.Value;
                        break;
                    default:
                        // Elements and other node types fall back to InnerText, the joined text of
                        // all their descendants.
                        validString = checkNode.InnerText;
                        break;
                }

                return validString;
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static string GetText(XmlNode node, string path)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    // This not-found exception is raised inside the try, so the catch below logs
                    // it before it leaves the method.
                    throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
                }
                // If the inner GetText fails it logs the exception itself, and the catch in this
                // method logs it a second time before rethrowing.
                return GetText(targetNode);
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static string GetTextOptional(XmlNode node)
        {
            return GetTextOptionalDefault(node, "");
        }

        public static string GetTextOptional(XmlNode node, string path)
        {
            return GetTextOptionalDefault(node, path, "");
        }

        public static string GetTextOptionalDefault(XmlNode node, string defaultValue)
        {
            // Only a null node gets the default. An existing node is read with the strict GetText,
            // so its errors are logged and rethrown.
            if (node == null) return defaultValue;
            return XmlUtil.GetText(node);
        }

        public static string GetTextOptionalDefault(XmlNode node, string path, string defaultValue)
        {
            if (node == null) return defaultValue;

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                // A path that matches nothing gives the default, but an invalid XPath expression
                // throws from SelectSingleNode and is logged and rethrown.
                if (targetNode == null) return defaultValue;

                return XmlUtil.GetText(targetNode);
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static int GetInteger(XmlNode node)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }

            String text = GetText(node);
            // The conversion by NumberUtil.IntValue runs outside any try here, so this method does
            // not log its failures.
            int value = NumberUtil.IntValue(text);

            return value;
        }

        public static int GetInteger(XmlNode node, string path)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }
             
            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
                }

                return NumberUtil.IntValue(GetText(targetNode));
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static int GetIntegerOptional(XmlNode node)
        {
            return GetIntegerOptionalDefault(node, 0);
        }

        public static int GetIntegerOptional(XmlNode node, string path)
        {
            return GetIntegerOptionalDefault(node, path, 0);
        }

        public static int GetIntegerOptionalDefault(XmlNode node, int defaultValue)
        {
            if (node == null) return defaultValue;

            String text = GetTextOptional(node);
            // Once the node exists, the result is whatever NumberUtil.IntValue makes of its text;
            // defaultValue is not used for text that fails to convert.
            int value = NumberUtil.IntValue(text);

            return value;
        }

        public static int GetIntegerOptionalDefault(XmlNode node, string path, int defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    return defaultValue;
                }

                // The defaultValue passed on matters only for a null node, and that case was ruled
                // out above.
                return GetIntegerOptionalDefault(targetNode, defaultValue);
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static decimal GetDecimalOptional(XmlNode node)
        {
            return GetDecimalOptionalDefault(node, 0);
        }

        public static decimal GetDecimalOptional(XmlNode node, string path)
        {
            return GetDecimalOptionalDefault(node, path, 0);
        }

        public static decimal GetDecimalOptionalDefault(XmlNode node, decimal defaultValue)
        {
            if (node == null) return defaultValue;

            String text = GetTextOptional(node);
            // Same rule as the integer reader: defaultValue covers only a null node, and
            // converting the text is left to NumberUtil.DecimalValue.
            decimal value = NumberUtil.DecimalValue(text);

            return value;
        }

        public static decimal GetDecimalOptionalDefault(XmlNode node, string path, decimal defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    return defaultValue;
                }
                return GetDecimalOptionalDefault(targetNode, defaultValue);
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static bool GetBool(XmlNode node)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }

            String text = GetText(node);
            // NumberUtil.BoolValue decides how the text maps to true or false; GetText throws
            // first if the node cannot be read.
            bool value = NumberUtil.BoolValue(text);

            return value;
        }

        public static bool GetBool(XmlNode node, string path)
        {
            if (node == null)
            {
                throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
            }

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    throw (new Exception("ERR_ELEMENT_NOT_FOUND")); // 要素が見つかりません
                }

                return NumberUtil.BoolValue(GetText(targetNode));
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        public static bool GetBoolOptional(XmlNode node)
        {
            // This overload has no default parameter, so a missing node always reads as false.
            if (node == null)
            {
                return false;
            }

            // An existing node is read with the strict GetText rather than GetTextOptional, but
            // for a non-null node both end in the same GetText call.
            String text = GetText(node);
            bool value = NumberUtil.BoolValue(text);

            return value;
        }

        public static bool GetBoolOptional(XmlNode node, string path)
        {
            if (node == null)
            {
                return false;
            }

            try
            {
                XmlNode targetNode = node.SelectSingleNode(path);
                if (targetNode == null)
                {
                    return false;
                }

                return NumberUtil.BoolValue(GetText(targetNode));
            }
            catch (Exception exp)
            {
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(exp);
                errorMessageBuilder.WriteLog();
                throw (exp);
            }
        }

        /// <summary>
        /// Picks the node whose value GetText should read. It never returns null, and it returns
        /// the node itself when no single text-bearing child stands out.
        /// </summary>
        static private XmlNode FixNode(XmlNode node)
        {
            if (node.ChildNodes.Count == 0)
            {
                return node;
            }
            else if (node.ChildNodes.Count == 1)
            {
                // A lone child is used only when it is text or CDATA; a lone element child keeps
                // the parent, whose InnerText then includes that child's text.
                if (node.FirstChild.NodeType == XmlNodeType.Text)
                {
                    return node.FirstChild;
                }
                else if (node.FirstChild.NodeType == XmlNodeType.CDATA)
                {
                    return node.FirstChild;
                }

                return node;
            }
            else
            {
                XmlNode valueNode = null;

                // With several children the first CDATA child wins, even when text siblings
                // surround it; text siblings on their own never qualify here.
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.CDATA)
                    {
                        valueNode = child;
                        break;
                    }
                }

                if (valueNode != null) return valueNode;

                return node;
            }
        }
    }
}
