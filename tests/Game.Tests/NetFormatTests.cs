/*
 * Checks that battle messages survive being packed into the compact string form and read back. It
 * covers a full PVP.run message through the shared server-send transform, key arrays with nested
 * values, a null input, and a malformed event message that must read as null.
 */
using SimpleJSON;
using Xunit;

// The compact battle message format (TranslateBase, Tools/GameDataStruct, RobStrCompress_for_all).
[Collection("PlayerLoop")]
public class NetFormatTests
{
    [Fact]
    public void RunEventMessagePacksAndReadsBack()
    {
        var json = JSON.Parse("{\"cmd\":\"PVP.run\",\"events\":[{\"turn\":\"12\",\"events\":[[\"1\",\"2\",\"3\"],[\"4\",\"5\",\"6\"]]}]," +
            "\"playerTrans\":{\"u1\":{\"uid\":\"u1\",\"turn\":\"12\",\"pos\":[\"1\",\"2\",\"3\"]}},\"netTurn\":\"7\",\"t\":\"100\",\"rt\":\"3\",\"d\":\"9\"}");
        // The expected text is taken before packing, so the comparisons below use the message as
        // it was parsed.
        string expected = json.ToString();
        var transform = NetMsgTransformManager.GetInstance().serverSendTransfrom;

        string packed = transform.TransfromToString(json);
        var back = transform.TransfromToJson(packed);

        Assert.StartsWith("PVP.run:", packed);
        // Packing must shrink the message, so a transform that hands the JSON through unchanged
        // fails here.
        Assert.True(packed.Length < expected.Length);
        Assert.Equal(JSON.Parse(expected)["events"].ToString(), back["events"].ToString());
        Assert.Equal("7", back["netTurn"].Value);
        Assert.Equal("PVP.run", back["cmd"].Value);
        Assert.Equal(9, back["d"].AsInt);
    }

    [Fact]
    public void KeyArraysKeepNestedValuesAndEmptyOnes()
    {
        var json = JSON.Parse("{\"d\":\"4\",\"e\":[[\"1\",\"2\"],[\"3\",\"4\"]]}");
        var c = new C(false);

        string packed = c.ToTransform(json);
        int index = 0;
        var back = c.ToJson(packed, ref index);

        Assert.Equal(json.ToString(), back.ToString());
        // Reading moves index past every character it consumed, so index ending at the packed
        // length shows the whole string was read with nothing left over.
        Assert.Equal(packed.Length, index);
        index = 0;
        var empty = new F(true).ToJson(new F(true).ToTransform(null), ref index);
        Assert.True(empty == null);
    }

    [Fact]
    public void MalformedMessageReadsAsNull()
    {
        Assert.True(new RunEventRes().ToJson("PVP.Event:;x&;1") == null);
    }
}
