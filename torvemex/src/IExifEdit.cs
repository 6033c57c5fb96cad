/*
 * Reads and writes location, comment and timestamp EXIF data in the image file at a path.
 */
using System;
using System.Collections.Generic;

namespace torvemex
{
    public interface IExifEdit
    {
        void AddExifLocation(String path, double lat, double lug, String latText, String lugText);

        void AddExifComment(String path, String comment);

        Dictionary<String, String> ReadExifLocation(String path);

        String ReadExifComment(String path);

        /// <summary>
        /// Add and read share the same default format, so omitting it on both keeps the two
        /// matched.
        /// </summary>
        void AddExifTimeStamp(String path, String timestamp, String format = ("yyyy:MM:dd HH:mm:ss"));

        String ReadExifTimeStamp(String path, String format = "yyyy:MM:dd HH:mm:ss");
    }
}
