/*
 * Holds an authenticated user together with the roles assigned to it, and converts both to and
 * from XML through IXmlSerializable. WriteXml writes an optional User element and then a Roles
 * element with one Role element per role. Each of these elements comes from an XmlSerializer built
 * for the object's runtime type. ReadXml walks the same layout but takes each concrete type from a
 * __TypeName attribute on the element. An element without a resolvable type that implements the
 * expected interface is skipped rather than read. Roles that are read are appended to the existing
 * Roles list.
 */
using System;
using OBVITIX.Acl;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace OBVITIX.Auth
{
    /// <summary>
    /// 認証済みのIDを保持します。
    /// </summary>
    /// <remarks version="1.0.0"></remarks>
    public class Identity : IXmlSerializable
    {
        /// <summary>
        /// Null after the parameterless constructor, and left unchanged by ReadXml when no readable
        /// User element is found.
        /// </summary>
        private IUser user;
        /// <summary>
        /// Both constructors start this as an empty list. The Roles setter stores the reference it
        /// is given, so the caller and this instance then share one list.
        /// </summary>
        private List<IAclRole> roles;

        /// <summary>
        /// IUserのインスタンスを取得または設定します。
        /// </summary>
        /// <remarks version="1.0.0"></remarks>
        public IUser User
        {
            set
            {
                this.user = value;
            }
            get
            {
                return this.user;
            }
        }

        /// <summary>
        /// 割り当てられた役割を取得または設定します。
        /// </summary>
        /// <remarks version="1.0.0"></remarks>
        public List<IAclRole> Roles
        {
            set
            {
                this.roles = value;
            }
            get
            {
                return this.roles;
            }
        }

        /// <summary>
        /// プリンシパルの名前を取得します。
        /// </summary>
        /// <remarks version="1.0.0"></remarks>
        [XmlIgnore]
        public String Name
        {
            get
            {
                // There is no null check, so reading Name while User is null throws
                // NullReferenceException.
                return this.User.Id;
            }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <remarks version="1.0.0"></remarks>
        public Identity()
        {
            // XmlSerializer needs a public parameterless constructor to create the instance before
            // it calls ReadXml.
            this.user = null;
            this.roles = new List<IAclRole>();
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <remarks version="1.0.0"></remarks>
        public Identity(IUser user)
        {
            this.user = user;
            this.roles = new List<IAclRole>();
        }
        #region IXmlSerializable メンバ

        /// <summary>
        /// XML記述オブジェクトへのシリアル化のスキーマを指定する XmlSchema を返します。
        /// </summary>
        /// <remarks version="1.3.1">
        /// 常にnullを返却します。
        /// </remarks>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// 対象となるXmlReaderを読み取り自身を復元します。
        /// </summary>
        /// <remarks version="1.3.1"></remarks>
        public void ReadXml(XmlReader reader)
        {
            // Userのスキーマまで移動する
            // IdentityのXML
            //  <Identity>
            //      <User>
            //          ..
            //      </User>（ここまで移動する）
            //  </Identity>

            reader.Read();

            // The loop stops at the first end element on this level, normally </Identity>, which
            // the final ReadEndElement consumes.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                string name;
                Type type;
                XmlSerializer serializer;

                if (reader.Name == "User")
                {
                    // Userのスキーマから属性を取得して、型名として読み込む
                    // <User __TypeName="System.String">
                    name = reader.GetAttribute("__TypeName");

                    if (!String.IsNullOrEmpty(name))
                    {
                        // Type.GetType returns null for a name it cannot resolve. That case, a
                        // type not implementing IUser, and a missing attribute all lead to Skip,
                        // which moves past the whole User element.
                        type = Type.GetType(name);

                        if (type != null && typeof(IUser).IsAssignableFrom(type))
                        {
                            // The root name must match the element name "User" for Deserialize to
                            // accept the element, and Deserialize consumes the element through its
                            // end tag.
                            serializer = new XmlSerializer(type, new XmlRootAttribute("User"));
                            this.user = serializer.Deserialize(reader) as IUser;
                        }
                        else
                        {
                            reader.Skip();
                        }
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else if (reader.Name == "Roles" && !reader.IsEmptyElement)
                {
                    // Rolesのスキーマまで移動する
                    // Roleのスキーマまで移動する
                    reader.Read();

                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        // GetAttribute returns null on nodes that are not elements, such as
                        // whitespace between Role elements, so those nodes are skipped as well.
                        name = reader.GetAttribute("__TypeName");

                        if (!String.IsNullOrEmpty(name))
                        {
                            type = Type.GetType(name);

                            if (type != null && typeof(IAclRole).IsAssignableFrom(type))
                            {
                                serializer = new XmlSerializer(type, new XmlRootAttribute("Role"));
                                // Each role that is read is added after any roles the list already
                                // holds; nothing is cleared first.
                                this.roles.Add(serializer.Deserialize(reader) as IAclRole);
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }
                        else
                        {
                            reader.Skip();
                        }
                    }
                    // Consumes </Roles> so the outer loop continues at the next sibling.
                    reader.ReadEndElement();
                }
                else
                {
                    // Any other node is stepped past with a single Read. This includes whitespace
                    // and the self-closing <Roles /> that WriteXml produces when there are no
                    // roles.
                    reader.Read();
                }
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// 指定された XmlWriter を使用して、オブジェクトの XML 表記を生成します。
        /// </summary>
        /// <remarks version="1.3.1">
        /// このインスタンスのプロパティをシリアル化して指定されたXmlWriterに保存する。
        /// </remarks>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops each nested serializer from
            // adding xmlns:xsi and xmlns:xsd declarations to its root element.
            ns.Add("", "");

            // With no user, no User element is written, and a later ReadXml leaves the user field
            // as it was.
            if (this.user != null)
            {
                XmlSerializer userSerializer
                    = new XmlSerializer(this.user.GetType(), new XmlRootAttribute("User"));

                // 自身をシリアル化する
                userSerializer.Serialize(writer, this.user, ns);
            }

            // Written even when the list is empty. A start element followed at once by its end
            // element is written as a self-closing element.
            writer.WriteStartElement("Roles");

            foreach (IAclRole role in this.roles)
            {
                XmlSerializer roleSerializer
                    = new XmlSerializer(role.GetType(), new XmlRootAttribute("Role"));
                roleSerializer.Serialize(writer, role, ns);
            }

            writer.WriteEndElement();
        }

        #endregion
    }
}
