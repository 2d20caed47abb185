using UnityEngine;

public static class tTextureHelper
{
    private static Texture2D mFacebookDefaultTexture;

    /// <summary>
    /// The picture of a profile without its own: a blank placeholder, made once.
    /// </summary>
    public static Texture2D FacebookDefaultTexture
    {
        get
        {
            if (mFacebookDefaultTexture == null)
            {
                mFacebookDefaultTexture = new Texture2D(64, 64);
            }
            return mFacebookDefaultTexture;
        }
    }
}
