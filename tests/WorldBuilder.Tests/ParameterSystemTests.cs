/*
 * Checks ParameterSystem through its typed write and read calls, its change-event handles and its
 * string parser, with each test working on a new instance. The tests require four things: the
 * first write fixes a key's type; reading an unknown key returns the default the caller passes;
 * asking for an event handle of a supported type creates the key with that type's default; and
 * TryParseAndWrite tries bool, int and float before falling back to string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WorldBuilder.Parameter;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The global parameter store.
    /// </summary>
    public class ParameterSystemTests
    {
        #region Methods
        [Fact]
        public void WritesAndReadsTypedValuesAndRaisesChangeEvents()
        {
            var parameters = new ParameterSystem();
            parameters.WriteInt("count", 3);
            var received = new List<int>();
            // The handler is attached after the first write, so only the later write of 7 reaches
            // it.
            parameters.GetEventHandle<int>("count").OnValueChanged += received.Add;

            parameters.WriteInt("count", 7);

            Assert.Equal(7, parameters.ReadInt("count"));
            Assert.Equal(new[] { 7 }, received);
            // The key "missing" was never written, so the default of 5 passed to the read comes
            // back.
            Assert.Equal(5, parameters.ReadInt("missing", 5));
        }

        [Fact]
        public void FirstWriteFixesTheKeysType()
        {
            var parameters = new ParameterSystem();
            parameters.WriteInt("count", 3);

            // Each of these writes uses a type other than int, and all of them are expected to be
            // ignored: the value stays 3 and no string handle exists for the key.
            parameters.WriteString("count", "text");
            parameters.WriteBool("count", true);
            parameters.WriteFloat("count", 1.5f);

            Assert.Equal(3, parameters.ReadInt("count"));
            Assert.Null(parameters.GetEventHandle<string>("count"));
        }

        [Fact]
        public void GetEventHandleCreatesMissingKeysWithTheirTypesDefault()
        {
            var parameters = new ParameterSystem();

            Assert.NotNull(parameters.GetEventHandle<string>("s"));
            Assert.NotNull(parameters.GetEventHandle<bool>("b"));
            Assert.NotNull(parameters.GetEventHandle<int>("i"));
            Assert.NotNull(parameters.GetEventHandle<float>("f"));
            Assert.Null(parameters.GetEventHandle<double>("d"));

            var types = parameters.ParameterListWithTypes().ToDictionary(p => p.Item1.Key, p => p.Item2);
            Assert.Equal(typeof(string), types["s"]);
            Assert.Equal(typeof(bool), types["b"]);
            Assert.Equal(typeof(int), types["i"]);
            Assert.Equal(typeof(float), types["f"]);
            Assert.False(types.ContainsKey("d"));
            // The created keys hold their type's default, which wins over the read default: ""
            // rather than "x", 0 rather than 9, and false rather than true.
            Assert.Equal("", parameters.ReadString("s", "x"));
            Assert.Equal(0, parameters.ReadInt("i", 9));
            Assert.False(parameters.ReadBool("b", true));
        }

        [Theory]
        [InlineData("true", typeof(bool))]
        [InlineData("42", typeof(int))]
        [InlineData("FLOAT", typeof(float))]
        [InlineData("hello", typeof(string))]
        public void TryParseAndWritePicksBoolIntFloatStringInOrder(string value, Type expected)
        {
            var parameters = new ParameterSystem();
            // The float text is made with the current culture's ToString, so its decimal separator
            // matches that culture rather than a fixed literal.
            if (value == "FLOAT")
            {
                value = 1.5f.ToString();
            }

            parameters.TryParseAndWrite("key", value);

            // Exactly one key has been written, and the parser must have given it the type of the
            // first parse that succeeded. For example, "42" becomes int, not float.
            var entry = Assert.Single(parameters.ParameterListWithTypes());
            Assert.Equal(expected, entry.Item2);
        }
        #endregion
    }
}
