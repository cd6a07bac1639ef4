using UnityEngine.UI;

/// <summary>
/// A UI image drawn with its own material, whose texture (the event poster) is set on the
/// material rather than as the image's sprite.
/// </summary>
public class ImageSpecialUV : Image
{
}
