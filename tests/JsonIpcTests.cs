/*
 * Round-trips each message kind through Serialize and the static JsonMessage.Deserialize, casting
 * the result back to its concrete type, and checks that malformed input gives null rather than an
 * exception. The Chat assertion shows the wire form: a type name followed directly by a JSON
 * object.
 */
using JsonIpc;
using JsonIpc.Callbacks;
using JsonIpc.PhoneMessages;
using Xunit;

namespace Tests
{
    public class JsonIpcTests
    {
        [Fact]
        public void EachMessageShapeRoundTrips()
        {
            var ping = (JsonMessage_Ping)JsonMessage.Deserialize(new JsonMessage_Ping { Sender = "Phone" }.Serialize());
            Assert.Equal("Phone", ping.Sender);

            var result = (JsonMessage_SendTextMessage_Result)JsonMessage.Deserialize(
                new JsonMessage_SendTextMessage_Result { MessageId = "m1", RetVal = true }.Serialize());
            Assert.Equal("m1", result.MessageId);
            Assert.True(result.RetVal);

            var callback = (JsonMessage_OnConnected)JsonMessage.Deserialize(new JsonMessage_OnConnected { Jid = "abcdejohn@host" }.Serialize());
            Assert.Equal("abcdejohn@host", callback.Jid);

            string wire = new JsonMessage_Chat { OtherParty = "abcdejohn@host", Message = "hi" }.Serialize();
            Assert.StartsWith("Chat{", wire);
            var chat = (JsonMessage_Chat)JsonMessage.Deserialize(wire);
            Assert.Equal("hi", chat.Message);
            // Serializing the deserialized copy must give the very same string, so field order and
            // formatting stay stable across a round trip.
            Assert.Equal(wire, chat.Serialize());
        }

        [Fact]
        public void GarbageIsRejected()
        {
            // Each of these must give null: no input, text without JSON, a JSON object with no
            // type name in front, an unknown type name, and a body that breaks off mid-object.
            Assert.Null(JsonMessage.Deserialize(null));
            Assert.Null(JsonMessage.Deserialize("no json here"));
            Assert.Null(JsonMessage.Deserialize("{\"Sender\":\"x\"}"));
            Assert.Null(JsonMessage.Deserialize("NoSuchMessage{\"Sender\":\"x\"}"));
            Assert.Null(JsonMessage.Deserialize("Ping{\"Sender\":"));
        }
    }
}
