/*
 * Tests of the signal system: the SignalsManager registry, typed signals with their default values
 * and the AlwaysInvoke setting, and SignalConnector objects that pass values between a component
 * and signals. Connectors refer to signals by id, and deleting a signal from
 * SignalsManager.Instance ends its connection. Out<T> makes a signal and adds it as an outgoing
 * target of a connector. Connectors are checked after a Json.NET round trip and Setup, for how a
 * set value converts into each signal type, and for disconnection through removal or deletion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Newtonsoft.Json;

using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The signal registry, typed signals and signal connectors.
    /// </summary>
    [Collection("Engine")]
    public class SignalsTests : SceneTest
    {
        #region Methods
        [Fact]
        public void RegistryAddsFindsAndDeletesSignals()
        {
            var manager = New("Signals").AddComponent<SignalsManager>();
            var door = new BoolSignal("Door open", true);
            var doors = new IntSignal("Open doors", true);
            var speed = new FloatSignal("Speed", true);
            manager.Add(door);
            manager.Add(doors);
            manager.Add(speed);

            // Clearing the list that Search returns leaves the registry untouched, so Search hands
            // back a separate list.
            manager.Search("").Clear();

            Assert.Equal(new SignalBase[] { door, doors, speed }, manager.Signals);
            // The search ignores case and matches inside names: DOOR finds both Door open and Open
            // doors.
            Assert.Equal(new SignalBase[] { door, doors }, manager.Search("DOOR"));
            Assert.True(manager.SignalNameExists("Speed"));
            // The types are flags, so Boolean | Float picks the bool and float signals, in
            // registry order.
            Assert.Equal(new SignalBase[] { door, speed }, manager.GetAllSignalsByTypes(SignalTypes.Boolean | SignalTypes.Float));
            Assert.Same(speed, manager.GetValueByGuid(speed.Id));
            manager.Delete(door);
            // A signal can be deleted either by the signal itself or by its id.
            manager.Delete(speed.Id);
            Assert.Equal(new SignalBase[] { doors }, manager.Signals);
        }

        [Fact]
        public void LoadedSignalsKeepIdAndDefaultAndSetSignalsResetsThem()
        {
            var manager = New("Signals").AddComponent<SignalsManager>();
            var door = new BoolSignal("Door open", false);
            door.SetDefaultValue(true);
            var count = new IntSignal("Count", true);
            count.SetDefaultValue(3);
            var text = new StringSignal("Text", true);
            text.SetDefaultValue("Ada");
            var holder = new ObjectSignal("Holder", true);
            ObjectIdentifierData chair = Identity(New("Chair"));
            holder.SetDefaultValue(chair);
            // TypeNameHandling.Auto writes each element's concrete type, so the List<SignalBase>
            // comes back as the right signal classes.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            string json = JsonConvert.SerializeObject(new List<SignalBase> { door, count, text, holder }, settings);

            var loaded = JsonConvert.DeserializeObject<List<SignalBase>>(json, settings);
            Assert.False(((BoolSignal)loaded[0]).Value); // only the default is saved
            // SetSignals keeps the list itself and sets each value to its default. The ids and the
            // AlwaysInvoke flags, including false for the door as it was built, survive the round
            // trip.
            manager.SetSignals(loaded);

            Assert.Same(loaded, manager.Signals);
            Assert.Equal(new[] { door.Id, count.Id, text.Id, holder.Id }, loaded.Select(s => s.Id));
            Assert.Equal(new[] { false, true, true, true }, loaded.Select(s => s.AlwaysInvoke));
            Assert.True(((BoolSignal)loaded[0]).Value);
            Assert.Equal(3, ((IntSignal)loaded[1]).Value);
            Assert.Equal("Ada", ((StringSignal)loaded[2]).Value);
            // The object default comes back as the same ObjectIdentifierData instance.
            Assert.Same(chair, ((ObjectSignal)loaded[3]).Value);
        }

        [Fact]
        public void IncomingSignalsReachALoadedConnectorOnce()
        {
            var flag = Signal<BoolSignal>("In flag");
            var number = Signal<IntSignal>("In number");
            var ratio = Signal<FloatSignal>("In ratio");
            var text = Signal<StringSignal>("In text");
            var holder = Signal<ObjectSignal>("In holder");
            // The flag signal is added twice and Setup later runs twice, yet each change must
            // arrive only once.
            var saved = new SignalConnector((SignalTypes)31, SignalTypes.Unknown);
            foreach (SignalBase signal in new SignalBase[] { flag, number, ratio, text, holder, flag })
            {
                saved.AddIncoming(signal.Id);
            }
            var connector = JsonConvert.DeserializeObject<SignalConnector>(JsonConvert.SerializeObject(saved));
            connector.Setup();
            connector.Setup();
            var received = new List<string>();
            connector.IncomingBoolActions += (_, v) => received.Add("bool " + v);
            connector.IncomingIntActions += (_, v) => received.Add("int " + v);
            // The float is formatted with the invariant culture so the expected text does not
            // depend on the machine's culture.
            connector.IncomingFloatActions += (_, v) => received.Add("float " + v.ToString(CultureInfo.InvariantCulture));
            connector.IncomingStringActions += (_, v) => received.Add("string " + v);
            connector.IncomingObjectActions += (_, v) => received.Add("object " + v.name);

            flag.ChangeValue(true);
            number.ChangeValue(4);
            ratio.ChangeValue(0.5f);
            text.ChangeValue("hi");
            holder.ChangeValue(Identity(New("Chair")));

            Assert.Equal(new[] { "bool True", "int 4", "float 0.5", "string hi", "object Chair" }, received);
        }

        /// <summary>
        /// Each row sets one type and lists what each outgoing signal received, with null meaning
        /// it was not notified. A bool reaches int and float as 1, and the float 2.5 gives bool
        /// False and int 2. The string 2.5 reaches float only, the string true reaches bool only,
        /// and the object signal is never set.
        /// </summary>
        [Theory]
        [InlineData("bool", "True", "True", "1", "1", "True")]
        [InlineData("int", "1", "True", "1", "1", "1")]
        [InlineData("float", "2.5", "False", "2", "2.5", "2.5")]
        [InlineData("string", "2.5", null, null, "2.5", "2.5")]
        [InlineData("string", "true", "True", null, null, "true")]
        public void SetValueReachesOutgoingSignalsOfEveryType(string type, string value, string asBool, string asInt,
            string asFloat, string asString)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The invariant culture makes float.Parse and ToString use a dot, so 2.5 reads and
            // prints the same on every machine. The old culture is restored in finally.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var received = new Dictionary<string, string>();
                var connector = new SignalConnector(SignalTypes.Unknown, (SignalTypes)31);
                Out<BoolSignal>(connector).OnValueChanged += (_, v) => received["bool"] = v.ToString();
                Out<IntSignal>(connector).OnValueChanged += (_, v) => received["int"] = v.ToString();
                Out<FloatSignal>(connector).OnValueChanged += (_, v) => received["float"] = v.ToString();
                Out<StringSignal>(connector).OnValueChanged += (_, v) => received["string"] = v;
                Out<ObjectSignal>(connector).OnValueChanged += (_, v) => received["object"] = "sent";

                switch (type)
                {
                    case "bool": connector.SetBool(bool.Parse(value)); break;
                    case "int": connector.SetInt(int.Parse(value)); break;
                    case "float": connector.SetFloat(float.Parse(value)); break;
                    default: connector.SetString(value); break;
                }

                Assert.Equal(new[] { asBool, asInt, asFloat, asString, null },
                    new[] { "bool", "int", "float", "string", "object" }.Select(k => received.GetValueOrDefault(k)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RemovedOrDeletedSignalsNoLongerConnect()
        {
            var input = Signal<BoolSignal>("Remove in");
            var output = Signal<BoolSignal>("Remove out");
            var connector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Boolean);
            connector.AddIncoming(input.Id);
            connector.AddOutgoing(output.Id);
            int incoming = 0;
            connector.IncomingBoolActions += (_, _) => incoming++;
            Assert.True(connector.IsConnectedToValidIncomingSignal() && connector.IsConnectedToValidOutgoingSignal());

            // After removal, neither the input's change nor SetBool passes through, and both
            // validity checks fail.
            connector.RemoveIncoming(input.Id);
            connector.RemoveOutgoing(output.Id);
            input.ChangeValue(true);
            connector.SetBool(true);

            Assert.Equal((0, false), (incoming, output.Value));
            Assert.False(connector.IsConnectedToValidIncomingSignal() || connector.IsConnectedToValidOutgoingSignal());
            // Deleting the signal from the manager leaves its id in the connector's list, but the
            // connector no longer counts it as a valid connection.
            connector.AddIncoming(input.Id);
            SignalsManager.Instance.Delete(input.Id);
            Assert.Contains(input.IdAsString, connector.IncomingSignalGuids);
            Assert.False(connector.IsConnectedToValidIncomingSignal());
        }

        /// <summary>
        /// The first ChangeValue(5) changes the value and notifies in both cases. The identical
        /// second call notifies only when AlwaysInvoke is on.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void AlwaysInvokeDecidesWhetherAnUnchangedValueNotifies(bool alwaysInvoke, int expected)
        {
            var level = new IntSignal("Level", true);
            level.SetAlwaysInvoke(alwaysInvoke);
            int calls = 0;
            level.OnValueChanged += (_, _) => calls++;

            level.ChangeValue(5);
            level.ChangeValue(5);

            Assert.Equal(expected, calls);
        }

        /// <summary>
        /// Creates a signal named after its type, adds it as an outgoing target of the connector,
        /// and returns it so the test can watch its changes.
        /// </summary>
        private T Out<T>(SignalConnector connector) where T : SignalBase, new()
        {
            T signal = Signal<T>("Out " + typeof(T).Name);
            connector.AddOutgoing(signal.Id);
            return signal;
        }
        #endregion
    }
}
