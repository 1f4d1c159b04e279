/*
 * Checks that MessageResourceFactory gives a resource for each name and optional language, and
 * that GetString returns formats taking exactly the arguments that the validators and tip texts
 * pass. Resources asked for by the same name come back as the same instance. A key the resource
 * lacks throws rather than giving an empty message.
 */
using System;
using OBVITIX.MessageResources;
using Xunit;

namespace Tests.Core
{
    // C3: the Message.Resources assembly, loaded by name (appSetting MessageResourceAssemblyName unset: the default)
    public class MessagesTest
    {
        [Fact]
        public void MessagesTakeTheArgumentsTheirCallersGive()
        {
            MessageResource common = MessageResourceFactory.GetInstance("common");
            // A one-element array names the same resource as the plain string and yields the very
            // same object.
            Assert.Same(common, MessageResourceFactory.GetInstance(new string[] { "common" }));
            // as the validators format them
            Assert.Equal("Age is not in a valid format.", string.Format(common.GetString("ERR_INVALID_FORMAT"), "Age"));
            Assert.Equal("Age must be between 0 and 150.", string.Format(common.GetString("ERR_INVALID_RANGE"), "Age", 0, 150));
            Assert.Equal("Name is required.", string.Format(common.GetString("ERR_REQUIRED_MISSING"), "Name"));
            Assert.NotEmpty(common.GetString("EXCEPTION_DEFAULT_MESSAGE"));
            // as pageBase.TipText builds a tip: <subsystem>.<language>
            MessageResource ja = MessageResourceFactory.GetInstance("Common", "JA");
            // The required prefix and the length text with {0} = "10" are joined as a tip is.
            Assert.Equal("（必須）全角10文字以内", ja.GetString("TIPTEXT_STRING_REQUIRED") + string.Format(ja.GetString("TIPTEXT_STRING_LENGTH_DOUBLE"), "10"));
            MessageResource en = MessageResourceFactory.GetInstance("common", "en");
            // Every length key has a {0} placeholder in both languages.
            foreach (string key in new[] { "TIPTEXT_STRING_LENGTH", "TIPTEXT_STRING_LENGTH_DOUBLE", "TIPTEXT_STRING_LENGTH_ALL" })
            {
                Assert.Contains("20", string.Format(en.GetString(key), "20"));
                Assert.Contains("20", string.Format(ja.GetString(key), "20"));
            }
        }

        [Fact]
        public void MissingKeyIsNoMessage()
        {
            // GetString does not check: a key the resource lacks ends in a NullReferenceException
            Assert.Throws<NullReferenceException>(() => MessageResourceFactory.GetInstance("common", "en").GetString("ERR_INVALID_FORMAT"));
            // The default resource throws the same way for a key that no resource has.
            Assert.Throws<NullReferenceException>(() => MessageResourceFactory.GetInstance("common").GetString("ERR_NO_SUCH_KEY"));
        }
    }
}
