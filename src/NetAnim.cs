/*
 * Flashes a net material opaque white when a Ball-tagged object hits it, then fades it every 0.1
 * seconds.
 */
using UnityEngine;

public class NetAnim : MonoBehaviour
{
    public Material netMat ;
    public bool custom = false;
    float tmp = 0.3f;
    // Start is called before the first frame update
    void Start()
    {
        if (!custom)
        {
            netMat = GetComponent<MeshRenderer>().material;
        }
        InvokeRepeating("ColorChange", 0f, 0.1f);
    }
    private void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.tag=="Ball")
        {
            tmp = 1f;
            netMat.color = new Color(1f, 1f, 1f, 1f);
        }
       
    }

    void ColorChange()
    {
        // Alpha drops 0.025 per tick only while above 0.5, so from 1 it stops near 0.5 after about
        // 20 ticks.
        if(netMat.color.a > 0.5f)
        {
            tmp -= 0.025f;
         
            netMat.color = new Color(1f, 1f, 1f,tmp);
        }
    }
}
