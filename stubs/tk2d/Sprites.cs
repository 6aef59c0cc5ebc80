// Stand-in for the 2D Toolkit (tk2d) sprites and sprite collections: a sprite keeps the name of its current sprite.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public Material[] materials;
}

public class tk2dSpriteCollectionSize
{
    public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
    {
        return new tk2dSpriteCollectionSize();
    }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour, IScreenDescribed
{
    private string _spriteName;

    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);
    public tk2dSpriteCollectionData Collection { get; private set; }

    public string ScreenDescription { get { return _spriteName; } }

    public void SetSprite(string spriteName)
    {
        _spriteName = spriteName;
    }

    public void SetSprite(tk2dSpriteCollectionData collection, int spriteId)
    {
        Collection = collection;
        _spriteName = spriteId == 0 ? collection.name : collection.name + "/" + spriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    /// <summary>
    /// This stub ignores the texture, size, region and anchor and builds an empty collection,
    /// whereas tk2d builds the sprite collection from the texture region it is given.
    /// </summary>
    public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
    {
        GameObject collection = new GameObject("SpriteCollection");
        GameObject sprite = new GameObject("Sprite");
        sprite.AddComponent<tk2dSprite>().SetSprite(collection.AddComponent<tk2dSpriteCollectionData>(), 0);
        return sprite;
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Rect ClipRect { get; set; }
}
