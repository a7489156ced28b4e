/*
 * Scrolls one material's texture offset each frame at a set speed per axis. It works on either the
 * renderer's per-object material copy or its shared material. Both branches use the same math and
 * wrap each component back by one whole unit once it passes 1 or -1.
 */
using UnityEngine;

public class RealOffsetUV : MonoBehaviour
{
	public Renderer RendererToUse;
	
	public Vector2 Speed;
	public int TextureIndex;
	public string PropertyName;
    public bool UseShared;

	private void Update()
	{
	    if (!UseShared)
	    {
	        Vector2 textureOffset = RendererToUse.materials[TextureIndex].GetTextureOffset(PropertyName);
	        textureOffset.x += Speed.x*Time.deltaTime;
	        textureOffset.y += Speed.y*Time.deltaTime;
	        // Moving the offset by a whole unit keeps the same tiling and stops the value from
	        // growing, so 1.03 becomes 0.03.
	        if (textureOffset.x > 1f)
	        {
	            textureOffset.x -= 1f;
	        }
	        else if (textureOffset.x < -1f)
	        {
	            textureOffset.x += 1f;
	        }
	        if (textureOffset.y > 1f)
	        {
	            textureOffset.y -= 1f;
	        }
	        else if (textureOffset.y < -1f)
	        {
	            textureOffset.y += 1f;
	        }
	        RendererToUse.materials[TextureIndex].SetTextureOffset(PropertyName, textureOffset);
	    }
	    else
	    {
	        // Every renderer that uses the shared material sees this change, and in the editor it
	        // stays on the asset.
	        Vector2 textureOffset=  RendererToUse.sharedMaterials[TextureIndex].GetTextureOffset(PropertyName);
            textureOffset.x += Speed.x * Time.deltaTime;
            textureOffset.y += Speed.y * Time.deltaTime;
            if (textureOffset.x > 1f)
	        {
	            textureOffset.x -= 1f;
	        }
	        else if (textureOffset.x < -1f)
	        {
	            textureOffset.x += 1f;
	        }
	        if (textureOffset.y > 1f)
	        {
	            textureOffset.y -= 1f;
	        }
	        else if (textureOffset.y < -1f)
	        {
	            textureOffset.y += 1f;
	        }
	        RendererToUse.sharedMaterials[TextureIndex].SetTextureOffset(PropertyName, textureOffset);
	    }
	}
}
