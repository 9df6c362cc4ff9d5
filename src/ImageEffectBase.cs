using UnityEngine;

[RequireComponent (typeof(Camera))]
[AddComponentMenu("")] // Hide it for now
public class ImageEffectBase : MonoBehaviour {
	public Shader shader;
	private Material m_Material;

	protected virtual void Start () {
		// Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects) {
            enabled = false;
            return;
        }

		// Disable the image effect if the shader can't run on the users graphics card
        if (!shader || !shader.isSupported)
            enabled = false;
	}
	
	/// <summary>
	/// The material is created on first use from the current shader and hidden from the scene and
	/// from saving.
	/// </summary>
	protected Material material {
        get {
            if (m_Material == null) {
                m_Material = new Material (shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }
	
	/// <summary>
	/// Destroying the material on disable means the next material access creates a new one from the
	/// shader.
	/// </summary>
	protected virtual void OnDisable() {
        if (m_Material) {
            DestroyImmediate(m_Material);
        }
    }
}
