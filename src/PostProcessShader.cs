/*
 * Copies each rendered camera frame to the output through a material built from a named shader.
 */
using UnityEngine;

public class PostProcessShader : MonoBehaviour
{
    Material material;
    void Awake()
    {
        material = new Material(Shader.Find("Custom/GrayScaleShader"));
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Unity calls this after the attached camera finishes rendering.
        Graphics.Blit(source, destination, material);
    }
}
