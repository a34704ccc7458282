/*
 * Saves a render texture to disk and restores it, either as PNG or as a binary-serialized float
 * array holding only the red channel. Save methods copy the GPU image into a CPU-side Texture2D on
 * the calling thread and store the result and path in fields. They then start a thread that reads
 * those fields and writes the file. Load methods read the data, build a Texture2D at the render
 * texture's size and blit it back into the render texture.
 */
using System;
using System.IO;
using UnityEngine;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class RenderTextureSaverLoader : MonoBehaviour
{
    [SerializeField]
    private RenderTexture m_renderTexture;

    [SerializeField]
    private TextureFormat m_textureFormat = TextureFormat.R16;

    private byte[] m_pngData;

    private Texture2D m_texture;

    private string m_path;

    private Color[] m_colors;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void SaveTexture(string path)
    {
        m_path = path;

        Texture2D texture = new Texture2D(m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
        // ReadPixels copies from whichever render texture is active, so the active target must be
        // set before the read.
        RenderTexture.active = m_renderTexture;
        texture.ReadPixels(new Rect(0f, 0f, m_renderTexture.width, m_renderTexture.height), 0, 0);
        texture.Apply();           

        m_pngData = texture.EncodeToPNG();

        // Only the file write runs on the worker thread; the PNG bytes were encoded here because
        // Unity texture calls must stay on the main thread.
        new Thread(new ThreadStart(SavePNGData)).Start();
    }

    public void SaveTextureBinaryAsRFloat(string path)
    {
        m_path = path;

        m_texture = new Texture2D(m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
        RenderTexture.active = m_renderTexture;
        m_texture.ReadPixels(new Rect(0f, 0f, m_renderTexture.width, m_renderTexture.height), 0, 0);
        m_texture.Apply();
        // Reads width*height colours row by row from the bottom-left; only their red values are
        // written later.
        m_colors = m_texture.GetPixels(0, 0, m_texture.width, m_texture.height, 0);

        new Thread(new ThreadStart(SaveR16BinaryData)).Start();
    }

    private void SavePNGData()
    {
        File.WriteAllBytes(m_path, m_pngData);
    }

    private void SaveR16BinaryData()
    {
        // Keeps one float per pixel, so a 4x2 texture yields 8 floats.
        float[] rFloats = new float[m_colors.Length];

        for (int i = 0; i < m_colors.Length; i++)
            rFloats[i] = m_colors[i].r;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(m_path, FileMode.OpenOrCreate);

        bf.Serialize(file, rFloats);
        file.Close();
    }

    public void LoadTexture(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);

        Texture2D tex = new Texture2D(m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
        // LoadImage replaces the texture's contents and size with the decoded image, so the
        // constructor's size only matters until this call.
        tex.LoadImage(bytes);

        RenderTexture.active = m_renderTexture;
        // Blit copies the loaded texture into the render texture, stretching it if the sizes
        // differ.
        Graphics.Blit(tex, m_renderTexture);
    }

    public void LoadAsBinaryRFloatTexture(string path)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // The binder limits deserialization to float[]; any other type name in the stream throws a
        // SerializationException.
        bf.Binder = new FloatArrayBinder();
        FileStream file = File.Open(path, FileMode.Open);

        object data = bf.Deserialize(file);
        file.Close();

        Load((float[])data);
    }

    public void Load(float[] rColors)
    {
        Texture2D texture = new Texture2D(m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
        // Green, blue and alpha stay 0 because Color is a struct whose fields default to zero.
        Color[] colors = new Color[rColors.Length];

        for (int i = 0; i < rColors.Length; i++)
            colors[i].r = rColors[i];

        // SetPixels expects one colour per pixel, so rColors must hold width*height values from a
        // render texture of the same size.
        texture.SetPixels(colors);
        texture.Apply(false);

        RenderTexture.active = m_renderTexture;
        Graphics.Blit(texture, m_renderTexture);
    }

    public void LoadFromAsset(string assetPath)
    {
        // Resources.Load takes a path under a Resources folder without its extension, and the
        // asset must be a TextAsset holding bytes written by SaveR16BinaryData.
        Stream assetStream = new MemoryStream((Resources.Load(assetPath) as TextAsset).bytes);

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new FloatArrayBinder();

        object data = bf.Deserialize(assetStream);
        Load((float[])data);
    }

    /// <summary>
    /// Shared by both binary loaders; it maps only the float[] type name.
    /// </summary>
    private sealed class FloatArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(float[]).FullName)
                return typeof(float[]);

            throw new SerializationException("Unexpected type in texture data: " + typeName);
        }
    }
}
