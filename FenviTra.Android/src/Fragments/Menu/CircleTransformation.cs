/*
 * Picasso transformation that crops an image to its centred square and paints it as an
 * anti-aliased circle. Key "Circle" tells Picasso's cache that this result differs from the
 * untransformed image.
 */
using System;
using Square.Picasso;
using Android.Graphics;

namespace FenviTra.Android.Fragments.Menu
{
    public class CircleTransformation : Java.Lang.Object, ITransformation
    {
        public string Key
        {
            get
            {
                return "Circle";
            }
        }
        public Bitmap Transform(Bitmap source)
        {
            // Example: a 300×200 source gives size 200, x 50 and y 0, which trims 50 pixels from
            // each side.
            var size = Math.Min(source.Width, source.Height);
            var x = (source.Width - size) / 2;
            var y = (source.Height - size) / 2;
            var squaredBitmap = Bitmap.CreateBitmap(source, x, y, size, size);
            // CreateBitmap may return the source itself when the crop covers the whole image, so
            // the source is recycled only when a new bitmap was made.
            if (squaredBitmap != source)
            {
                source.Recycle();
            }
            var bitmap = Bitmap.CreateBitmap(size, size, squaredBitmap.GetConfig());

            var canvas = new Canvas(bitmap);
            var paint = new Paint();
            var shader = new BitmapShader(squaredBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
            paint.SetShader(shader);
            paint.AntiAlias = true;

            float r = size / 2f;
            canvas.DrawCircle(r, r, r, paint);

            // The circle is already drawn into bitmap, so the square copy can be freed.
            squaredBitmap.Recycle();
            return bitmap;
        }
    }
}
