using UnityEngine;

namespace Global
{
    public static class Helper
    {
        /// <summary>
        /// Loads a picture from Resources and registers it with the texture manager for drawing.
        /// </summary>
        public static Texture2D LoadRGBTextureFromResources(TextureManager textureManager, string strPath)
        {
            Texture2D texture = Resources.Load(strPath, typeof(Texture2D)) as Texture2D;
            if (texture != null && textureManager != null)
            {
                textureManager.AddGUITexture(texture);
            }
            return texture;
        }

        /// <summary>
        /// Loads a picture from Resources; the caller registers it with a texture manager when shown.
        /// </summary>
        public static Texture2D LoadDualCompressionTexture(string strPath)
        {
            return Resources.Load(strPath, typeof(Texture2D)) as Texture2D;
        }

        /// <summary>
        /// Swaps engine space (y up) and game space (z up).
        /// </summary>
        public static Vector3 SwapYZ(Vector3 v)
        {
            return new Vector3(v.x, v.z, v.y);
        }
    }
}
