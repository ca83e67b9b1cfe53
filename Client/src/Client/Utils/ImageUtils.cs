/*
 * Turns image names, resource ids and raw bytes into Android bitmaps and drawables. Name lookups
 * go through ResourceFromImageName, which on first use builds a lower-cased name-to-id map from
 * the fields of Resource.Drawable by reflection. Every later lookup is then served from that map.
 * The most recently decoded bitmap is also kept in a static field.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Daldevel.Drawing;
using System;
using System.Collections.Generic;
using System.Reflection;
using Daldevel.Utils;
using Key = Java.Security.Key;

#nullable enable
namespace Client.Utils
{
    public static class ImageUtils
    {
        private static Dictionary<string, int>? ResourceIdentifierCache;
        private static Bitmap? resourceBitmap;

        public static Bitmap? BitmapFromImageName(string imageName)
        {
            var accountTypeId = ResourceFromImageName(imageName);

            resourceBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, accountTypeId);
            return resourceBitmap;
        }

        public static Bitmap? GetBitmapFromBytes(byte[] bytes, int width = 96, int height = 96)
        {
            if (!ArrayUtils.IsNullOrEmpty(bytes))
            {
                // Decodes the whole array starting at offset 0; bytes that are not a decodable
                // image give null.
                resourceBitmap = BitmapFactory.DecodeByteArray(bytes, default, bytes.Length);
                if (resourceBitmap == null)
                {
                    return null;
                }
                // Scales to exactly width by height, 96 by 96 by default, with filtering on, so
                // the original aspect ratio is not kept.
                var scaledBitmap = Bitmap.CreateScaledBitmap(resourceBitmap, width, height, true);
                return scaledBitmap;
            }

            return null;
        }

        public static Android.Graphics.Drawables.Drawable? GetDrawable(Context context, int resourceId)
        {
            var resourceName = context.Resources.GetResourceName(resourceId).Split('/', StringSplitOptions.None);

            // Resource names have the form package:type/entry, so the last part after '/' is the
            // plain drawable name, for example 'icon' from 'app:drawable/icon'.
            var drawableName = resourceName[resourceName.Length - 1];
            var imageResource = ResourceFromImageName(drawableName);

            var image = AndroidX.Core.Content.ContextCompat.GetDrawable(context, imageResource);

            return image;
        }

        public static int ResourceFromImage(Image image)
        {
            return ResourceFromImageName(image.ImageName);
        }

        public static int ResourceFromImageName(string imageName)
        {
            if (ResourceIdentifierCache == null)
            {
                ResourceIdentifierCache = new Dictionary<string, int>();

                FieldInfo[] fields = typeof(Resource.Drawable).GetFields();

                int reference = default;
                while (reference < fields.Length)
                {
                    var field = fields[reference];

                    // Keys are lower-cased so lookups ignore case; two fields whose names match
                    // once lower-cased would make Add throw.
                    ResourceIdentifierCache.Add(field.Name.ToLower(), int.Parse(field.GetValue(null).ToString()));

                    reference++;
                }
            }

            if (ResourceIdentifierCache.ContainsKey(imageName.ToLower()))
            {
                return ResourceIdentifierCache[imageName.ToLower()];
            }

            // Could not find corresponding drawable
            return 0;
        }
    }
}
