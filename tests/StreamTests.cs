/*
 * Checks that WebStream, pointed at a node camera server, turns on its image and counts frames as
 * they arrive. The frames come split across chunks. After CloseRecord the image is hidden and the
 * count stops.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StreamTests : SceneTest
{
    [Fact]
    public void StartRecordShowsEachCameraFrameSplitAcrossChunksAndCloseRecordStopsAndHidesIt()
    {
        using (var camera = new StandIn("camera-server"))
        {
            var stream = new GameObject("Stream", typeof(RawImage)).AddComponent<WebStream>();
            stream.frame = stream.GetComponent<RawImage>();
            // The image starts disabled, so the assert below shows that StartRecord turns it on.
            stream.frame.enabled = false;
            stream.url = camera.Url;
            stream.StartRecord();
            Assert.True(stream.frame.enabled);
            // The request object is private, so reflection reads it to get at its frame count.
            var req = (CustomWebRequest)PrivateField<WebStream>("req").GetValue(stream);
            Assert.True(StandIn.Until(() => req.Framecount >= 3));
            // The test ties the texture's width to the frame count and expects a height of 120.
            Assert.Equal(req.Framecount, stream.frame.texture.width);
            Assert.Equal(120, stream.frame.texture.height);

            stream.CloseRecord();
            Assert.False(stream.frame.enabled);
            int count = req.Framecount;
            // Waiting 0.3 s with no progress shows that no further frames are counted after the
            // close.
            StandIn.Until(() => false, 0.3);
            Assert.Equal(count, req.Framecount);
        }
    }
}
