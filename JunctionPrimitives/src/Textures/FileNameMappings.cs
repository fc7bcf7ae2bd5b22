/*
 * Maps texture kinds to names and file-name suffixes and finds the companion map file for a
 * texture on disk. AssociatedMapTexture tries the suffixed name, then the part before the first
 * '-', and otherwise falls back to DefaultMapTexture in the same directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Junction.Primitives.Textures
{
    public static class FileNameMappings
    {
        #region enum
        public enum TextureTypeEnum { Diffuse, Normal, Specular, Glow, Flash, Bump }
        public static Dictionary<TextureTypeEnum, string> TextureTypeName = new Dictionary<TextureTypeEnum, string>
        { 
            { TextureTypeEnum.Diffuse, "Texture" },
            { TextureTypeEnum.Normal, "NormalMap" },
            { TextureTypeEnum.Specular , "SpecularMap" },
            { TextureTypeEnum.Glow , "GlowMap" },
            { TextureTypeEnum.Flash , "FlashMap" },
            { TextureTypeEnum.Bump , "BumpMap" }
        };
        /// <summary>
        /// Each suffix is inserted before the extension. Diffuse has none, so its first lookup is
        /// the texture file itself.
        /// </summary>
        public static Dictionary<TextureTypeEnum, string> TextureTypeExt = new Dictionary<TextureTypeEnum, string>
        { 
            { TextureTypeEnum.Diffuse, "" },
            { TextureTypeEnum.Normal, "_normal" },
            { TextureTypeEnum.Specular , "_spec" },
            { TextureTypeEnum.Glow , "_glow" },
            { TextureTypeEnum.Flash , "_flash" },
            { TextureTypeEnum.Bump , "_bump" }
        };
        #endregion

        public static string DefaultMapTexture(string directory, TextureTypeEnum TextureType)
        {
            // Always uses .jpg: for directory "tex" and Normal this is "tex" combined with
            // "default_normal.jpg".
            return Path.Combine(directory, @"default" + TextureTypeExt[TextureType] + ".jpg");
        }
        public static string TruncateName(string FullName)
        {
            //  Strip extension and any '-' suffix
            if (FullName.IndexOf(".") > 0)
            {
                // Cuts at the first '.', then at the first '-', so "rock-2.png" becomes "rock-2"
                // and then "rock". A '.' or '-' at index 0 is kept, because the tests need an
                // index above zero.
                FullName = FullName.Substring(0, FullName.IndexOf("."));
            }
            if (FullName.IndexOf("-") > 0)
            {
                FullName = FullName.Substring(0, FullName.IndexOf("-"));
            }
            return FullName;
        }
        public static string AssociatedMapTexture(string TextureFileName, TextureTypeEnum TextureType)
        {
            //  Get Directory and name and extension
            string noExtName = Path.GetFileNameWithoutExtension(TextureFileName);
            string ext = Path.GetExtension(TextureFileName);
            string dir = Path.GetDirectoryName(TextureFileName);

            //  try with signature
            string TextureName = Path.Combine(dir, noExtName + TextureTypeExt[TextureType] + ext);
            if (File.Exists(TextureName))
            {
                return TextureName;
            }

            if (noExtName.Contains(@"-"))
            {
                // RemoveEmptyEntries drops empty pieces, so for "-rock-2" s[0] is "rock". Example
                // for "dir/rock-2.png" and Specular: it tries rock-2_spec.png, then rock_spec.png,
                // then default_spec.jpg in dir.
                string[]s = noExtName.Split(new string[] {@"-"}, StringSplitOptions.RemoveEmptyEntries);
                TextureName = Path.Combine(dir, s[0] + TextureTypeExt[TextureType] + ext);
                if (File.Exists(TextureName))
                {
                    return TextureName;
                }
            }

            //  there isn't one ... return default
            return DefaultMapTexture(dir, TextureType);
        }
    }
}
