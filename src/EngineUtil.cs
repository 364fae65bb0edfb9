/*
 * Holds helpers for the engine side. PlayAds only writes the ad name and type to the Unity log.
 * GetSpriteByUrl reads an image file under StreamingAssets/UI, decodes it into a texture and wraps
 * the whole texture in a sprite with a centred pivot.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class EngineUtil : Singleton<EngineUtil>
{
    public void PlayAds(string name, string type)
    {
        UnityEngine.Debug.Log("[Ads]" + name + ":[type]" + type);
    }

    public static Sprite GetSpriteByUrl(string url)
    {
        // The path is relative to StreamingAssets/UI, and a missing file makes this constructor
        // throw.
        FileStream fs = new FileStream(Application.streamingAssetsPath + "/UI/" + url, FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        fs.Dispose();
        fs = null;
        // The 100x100 size is only a starting value, because LoadImage resizes the texture to the
        // decoded image. That is why the Rect below reads t.width and t.height afterwards.
        int width = 100;
        int height = 100;
        //创建一个新的Texture2D
        Texture2D t = new Texture2D(width, height);
        //加载图片，并替换上面参数
        t.LoadImage(bytes);
        //返回新的Sprite
        return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
    }
}
