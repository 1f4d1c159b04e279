using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using OBVITIX.Serializer;
using OBVITIX.Serializer.Drivers;
using Xunit;

namespace Tests.Core
{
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
            Assert.Contains("\tMemo=line1\\nline2\\t\\\"quoted\\\" \\\\ <tag\\>" + Environment.NewLine, w.ToString());
            AssertSame(Sample(), s.Deserialize(new StringReader(w.ToString())));
        }

        [Fact]
        public void ObjectSerializerWithXmlAndJsonDrivers()
        {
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
