/// <summary>
/// Scrolls textures on the renderer's shared material: Start zeroes each named texture's offset,
/// and Update then moves each offset by its Speed per second. Speed and TextureName pair by index,
/// so TextureName needs at least as many entries as Speed.
/// </summary>
[System.Serializable]
public class OffsetUV : UnityEngine.MonoBehaviour
{
    public UnityEngine.Vector2[] Speed;
    public string[] TextureName;
    private UnityEngine.Vector2[] offset;
    public void  Start ()
    {
        int i;
        var v= new UnityEngine.Vector2(0.0f,0.0f);
        // Every stored offset starts at zero, matching the offsets set below.
        offset=new UnityEngine.Vector2[Speed.Length];
        for (i=0;i<Speed.Length;i++)
        {
            renderer.sharedMaterial.SetTextureOffset(TextureName[i],v);
        }
    }
    public void  Update ()
    {
        int i;
        UnityEngine.Vector2 v;
        for (i=0;i<Speed.Length;i++)
        {
            v=offset[i];
            v.x=v.x+Speed[i].x*UnityEngine.Time.deltaTime;
            v.y=v.y+Speed[i].y*UnityEngine.Time.deltaTime;
            // Shifting by one keeps each component near the -1 to 1 range; for example, 0.95 plus
            // 0.1 gives 1.05, which is stored as 0.05.
            if(v.x>1)
            {
                v.x=v.x-1;
            }
            else
            {
                if(v.x<-1)
                {
                    v.x=v.x+1;
                }
            }
            if(v.y>1)
            {
                v.y=v.y-1;
            }
            else
            {
                if(v.y<-1)
                {
                    v.y=v.y+1;
                }
            }
            offset[i]=v;
            renderer.sharedMaterial.SetTextureOffset(TextureName[i],v);
        }
    }
}
