// The start here: the phone's part, as torvemex.Droid's SplashActivity and MainActivity do it on a phone,
// and no more. Arguments: [data folder] [the camera's photo folder] [the phone's position: latitude,longitude].
using System;
using System.IO;
using ImageMagick;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = args.Length > 0 ? args[0] : "phone-data";
            var camera = args.Length > 1 ? args[1] : Path.Combine(data, "camera");
            var fresh = !Directory.Exists(camera);
            var phone = new Phone(data, camera);
            if (args.Length > 2)
            {
                var at = args[2].Split(',');
                phone.Latitude = double.Parse(at[0], System.Globalization.CultureInfo.InvariantCulture);
                phone.Longitude = double.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            if (fresh) SamplePhotos(camera);

            Console.WriteLine("Torvemex on a 360 x 640 phone. Data: " + phone.DataFolder + ", camera photos: " + phone.Camera.PhotoFolder);
            phone.Start(() => new torvemex.App(360, 640));
            new Screen(phone).Loop(Console.In, Console.Out);
        }

        /// <summary>A new camera holds three photos.</summary>
        static void SamplePhotos(string folder)
        {
            var colors = new[] { MagickColors.SkyBlue, MagickColors.Orange, MagickColors.SeaGreen };
            for (int i = 0; i < colors.Length; i++)
            {
                using (var image = new MagickImage(colors[i], 1280, 960))
                {
                    image.Format = MagickFormat.Jpeg;
                    var path = Path.Combine(folder, "IMG_000" + (i + 1) + ".jpg");
                    image.Write(path);
                    File.SetLastWriteTime(path, DateTime.Now.AddMinutes(i - 10));
                }
            }
        }
    }
}
