/*
 * Draws the camera image through the background material, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleBlur : MonoBehaviour{
    public Material background;
     void OnRenderImage(RenderTexture src, RenderTexture dst) {
         Graphics.Blit (src, dst, background);  
     }
}
