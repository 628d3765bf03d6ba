/*
 * Pairs a texture with a correctness flag; Destroy frees the texture with Object.Destroy, which
 * dropping this object does not do.
 */
using UnityEngine;

[System.Serializable]
public class ResultTexture
{
    public bool isCorrect;

    public Texture2D image;

    public ResultTexture(bool isCorrect, Texture2D image)
    {
        this.isCorrect = isCorrect;
        this.image = image;
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(image);
    }
}
