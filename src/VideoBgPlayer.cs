using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class VideoBgPlayer : MonoBehaviour
{
    public VideoPlayer Player;
    public RawImage ShowRawImage;
    private RenderTexture m_Render;

    // Start is called before the first frame update
    void Start()
    {
        // One fixed 1920x1080 texture is shared by the player's output and the RawImage.
        m_Render = new RenderTexture(1920, 1080, 24, RenderTextureFormat.ARGB32);
        ShowRawImage.texture = m_Render;
        Player.targetTexture = m_Render;
        Player.isLooping = true;
        Player.Play();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        if (m_Render != null)
        {
            m_Render.Release();
            Destroy(m_Render);
        }
    }
}
