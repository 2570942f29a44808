/*
 * Blurs the camera image: OnRenderImage shrinks the frame to a quarter size, runs several four-tap
 * blur passes that ping-pong between two temporary textures, and copies the last result to the
 * output. Every instance shares one material built from blurShader through a static field; it is
 * created on first access and destroyed when any instance is disabled. Enabling and disabling the
 * component also shows and hides the tint object.
 */
using UnityEngine;


[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur")]
public class BlurEffect : MonoBehaviour {
    public Shader blurShader;
    public GameObject tint;

    /// <summary>
    /// Shared by all instances; after DestroyImmediate in OnDisable, Unity's overloaded == reports
    /// it as null, so the getter builds a fresh one on next use.
    /// </summary>
    static Material m_Material = null;
    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(blurShader);
                m_Material.hideFlags = HideFlags.DontSave;
            }
            return m_Material;
        }
    }

    public int iterations = 3;
    public float blurSpread = 0.6f;

    protected void OnDisable()
    {
        tint.SetActive(false);
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }

    protected void OnEnable()
    {
        tint.SetActive(true);
    }

    // Use this for initialization
    protected void Start () 
    {
        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects) {
            enabled = false;
            return;
        }

        // The null test short-circuits, so the material is only created once a shader is assigned.
        if (blurShader == null || !material.shader.isSupported)
        {
            enabled = false; return;
        }
    }

    // Performs one blur iteration.
    public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
    {
        // The spread widens with each pass: with blurSpread 0.6, off is 0.5, 1.1 and 1.7 for
        // passes 0, 1 and 2.
        float off = 0.5f + iteration * blurSpread;
        Graphics.BlitMultiTap(source, dest, material,
           new Vector2(-off, -off),
           new Vector2(-off, off),
           new Vector2( off, off),
           new Vector2( off, -off)
        );
    }

    // Downsamples the texture to a quarter resolution.
    private void DownSample4x (RenderTexture source, RenderTexture dest)
    {
        float off = 1.0f;
        Graphics.BlitMultiTap(source, dest, material,
           new Vector2(-off, -off),
           new Vector2(-off,  off),
           new Vector2( off,  off),
           new Vector2( off, -off)
        );
    }

    // Called by the camera to apply the image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        // Integer division, e.g. a 1920x1080 frame gives 480x270 buffers.
        int rtW = source.width/4;
        int rtH = source.height/4;
        RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0);
        RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);

        
        // Copy source to the 4x4 smaller texture.
        DownSample4x (source, buffer);
	
        // Blur the small texture
        bool oddEven = true;
	for(int i = 0; i < iterations; i++)
	{
			if( oddEven )
				FourTapCone (buffer, buffer2, i);
			else
				FourTapCone (buffer2, buffer, i);
			oddEven = !oddEven;
	}

        // With 3 iterations the passes go buffer→buffer2, buffer2→buffer, buffer→buffer2, leaving
        // oddEven false so buffer2 is shown; with 0 iterations the plain downsampled buffer is
        // shown.
        if( oddEven )
            Graphics.Blit(buffer, destination);
        else
            Graphics.Blit(buffer2, destination);
	
        RenderTexture.ReleaseTemporary(buffer);
        RenderTexture.ReleaseTemporary(buffer2);
    }
}
