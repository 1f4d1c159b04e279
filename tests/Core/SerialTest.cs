/*
 * Round-trip tests for the object serializers: JSON, SX (XML), Dscn, and ObjectSerializer with its
 * XML and JSON drivers. SerialPerson covers primitive, enum, nullable, list, array, nested and
 * property members. Sample fills all of them except Missing. AssertSame compares Newtonsoft JSON
 * of expected and actual, so "same" means every public field and property matches, nested ones
 * included. Other tests cover truncated JSON, null and empty list items, nested types, read-only
 * members and Dscn text naming a type that is not there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OBVITIX.Serializer;
using OBVITIX.Serializer.Drivers;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// Neither value is 0, so a rank lost on the way back (default 0) can never equal the sample.
    /// </summary>
    public enum SerialRank { Low = 1, High = 5 }

    public class SerialAddress
    {
        public string City;
        public int Zip;
    }

    public class SerialPerson
    {
        public string Name;
        public int Age;
        public long Id;
        public double Score;
        public decimal Price;
        public bool Active;
        public DateTime Born;
        public SerialRank Rank;
        public int? Count;
        public int? Missing;
        public SerialRank? NextRank;
        public List<string> Tags;
        public string[] Codes;
        public SerialAddress Home;
        public List<SerialAddress> Addresses;
        public string Memo { get; set; }
    }

    public class SerialTest
    {
        public static SerialPerson Sample()
        {
            // Tags hold '=', ';' and ':', and Memo holds a newline, a tab, a quote, a backslash
            // and angle brackets, each of which a format may have to escape. Missing stays null
            // while NextRank is set.
            return new SerialPerson
            {
                Name = "山田 太郎", Age = 42, Id = 9876543210L, Score = 12.5, Price = 1980.75m, Active = true,
                Born = new DateTime(1980, 4, 1, 9, 30, 15), Rank = SerialRank.High, NextRank = SerialRank.Low, Count = 7,
                Tags = new List<string> { "a", "b=c", "d;e:f" }, Codes = new[] { "X1", "Y2" },
                Home = new SerialAddress { City = "Tokyo", Zip = 1000001 },
                Addresses = new List<SerialAddress> { new SerialAddress { City = "Osaka", Zip = 5300001 }, new SerialAddress { City = "Nagoya", Zip = 4500002 } },
                Memo = "line1\nline2\t\"quoted\" \\ <tag>"
            };
        }

        // equal when every field and property, nested ones too, is equal
        internal static void AssertSame(SerialPerson expected, object actual)
        {
            // The type check comes first, since an object of another type could give the same
            // JSON.
            Assert.IsType<SerialPerson>(actual);
            Assert.Equal(JsonConvert.SerializeObject(expected), JsonConvert.SerializeObject(actual));
        }

        [Fact]
        public void JsonRoundTrip()
        {
            JSONSerializer s = new JSONSerializer(typeof(SerialPerson));
            string json = s.Serialize(Sample());
            Assert.Contains("\\\"quoted\\\" \\\\", json);
            Assert.Contains("line1\\nline2\\t", json);
            AssertSame(Sample(), s.Deserialize(json));
        }

        [Fact]
        public void TruncatedJsonIsRefused()
        {
            JSONSerializer s = new JSONSerializer(typeof(SerialPerson));
            // One input breaks off after a comma inside the object, the other inside an array.
            // Both must throw rather than give back a partial object.
            Assert.Throws<JsonReaderException>(() => s.Deserialize("{\"Name\": \"a\", \"Age\": 1,"));
            Assert.Throws<JsonReaderException>(() => s.Deserialize("{\"Tags\": [\"a\""));
        }

        [Fact]
        public void XmlRoundTrip()
        {
            SXSerializer s = new SXSerializer(typeof(SerialPerson));
            StringWriter w = new StringWriter();
            s.Serialize(w, Sample());
            AssertSame(Sample(), s.Deserialize(new StringReader(w.ToString())));
        }

        [Fact]
        public void DscnRoundTripKeepsEscapesOnOneLine()
        {
            DscnSerializer s = new DscnSerializer(typeof(SerialPerson));
            StringWriter w = new StringWriter();
            s.Serialize(w, Sample());
            // Dscn writes each member on its own tab-indented line as Name=value. Newline, tab,
            // quote and backslash become escapes, '>' becomes "\>" while '<' stays, so the whole
            // memo fits on one line.
            Assert.Contains("\tMemo=line1\\nline2\\t\\\"quoted\\\" \\\\ <tag\\>" + Environment.NewLine, w.ToString());
            AssertSame(Sample(), s.Deserialize(new StringReader(w.ToString())));
        }

        // nested, so that its full name holds a '+'; Last has no setter and the indexer takes a parameter
        public class SerialNode
        {
            public string Name;
            public string Note;
            public SerialAddress Home;
            public List<string> Tags;
            public ArrayList Extra;
            public SerialNode Next;
            public SerialNode Last { get { return Next; } }
            public string this[int i] { get { return Name; } }
        }

        private static SerialNode Node()
        {
            // Tags holds an item, a null and an empty string. Note, Home and Extra are left null,
            // and Next is a second node.
            return new SerialNode { Name = "a", Tags = new List<string> { "x", null, "" }, Next = new SerialNode { Name = "b" } };
        }

        [Fact]
        public void NullsNestedTypesAndReadOnlyMembersRoundTrip()
        {
            SXSerializer x = new SXSerializer(typeof(SerialNode));
            StringWriter w = new StringWriter();
            x.Serialize(w, Node());
            // By default SX brings back the null and the empty tag as well.
            Assert.Equal(JsonConvert.SerializeObject(Node()), JsonConvert.SerializeObject(x.Deserialize(new StringReader(w.ToString()))));
            x.IgnoreEmptyValue = true;
            w = new StringWriter();
            x.Serialize(w, Node());
            // With IgnoreEmptyValue, both the null tag and the empty tag are dropped, so only "x"
            // is left.
            Assert.Equal(new[] { "x" }, ((SerialNode)x.Deserialize(new StringReader(w.ToString()))).Tags);

            SerialNode node = Node();
            node.Extra = new ArrayList { "y", null };
            JSONSerializer j = new JSONSerializer(typeof(SerialNode));
            // JSON has to carry an untyped ArrayList that holds a null.
            Assert.Equal(JsonConvert.SerializeObject(node), JsonConvert.SerializeObject(j.Deserialize(j.Serialize(node))));

            DscnSerializer d = new DscnSerializer(typeof(SerialNode));   // a null item writes no line
            w = new StringWriter();
            d.Serialize(w, Node());
            SerialNode back = (SerialNode)d.Deserialize(new StringReader(w.ToString()));
            // Dscn drops only the null tag and keeps "", so [x, null, ""] comes back as [x, ""].
            Assert.Equal(new object[] { "a", "x", "", "b" }, new object[] { back.Name, back.Tags[0], back.Tags[1], back.Next.Name });
            Assert.Equal(2, back.Tags.Count);
        }

        [Fact]
        public void DscnSkipsAMemberOfATypeNoLongerThere()
        {
            // The root line names the nested type with '+'. Home names Tests.Core.Gone, which does
            // not exist here, so its indented City line has to be skipped. Note, which comes after
            // it, must still be read.
            string text = "SerialNode:Tests.Core.SerialTest+SerialNode\n\tName=a\n\tHome:Tests.Core.Gone\n\t\tCity=X\n\tNote=n\n";
            Task<object> read = Task.Run(() => new DscnSerializer(typeof(SerialNode)).Deserialize(new StringReader(text)));
            // Bounding the wait turns a reader that never finishes into a failed assertion instead
            // of a hung run.
            Assert.True(read.Wait(10000));
            SerialNode back = (SerialNode)read.Result;
            Assert.Equal(new object[] { "a", null, "n" }, new object[] { back.Name, back.Home, back.Note });
        }

        [Fact]
        public void ObjectSerializerWithXmlAndJsonDrivers()
        {
            // The same round trip runs with each driver.
            foreach (SerializeDriver d in new SerializeDriver[] { new XMLSerializeDriver(), new JSONSerializeDriver() })
            {
                ObjectSerializer s = new ObjectSerializer(typeof(SerialPerson), d);
                StringWriter w = new StringWriter();
                s.Serialize(w, Sample());
                AssertSame(Sample(), s.Deserialize(new StringReader(w.ToString())));
            }
        }
    }
}
