/*
 * Platform storage abstraction in which most operations come in two overloads, one taking an
 * e_StoragePath plus a file name and one taking a full path string. It covers byte reads and
 * writes, deletes, folder listings, unique names and file timestamps.
 */
using System;

namespace torvemex
{
    public interface IStorage
    {
        /// <summary>
        /// dateFomat defaults to the same pattern as the timestamp methods below.
        /// </summary>
        bool write(Byte[] data, e_StoragePath path, String name, String date, String dateFomat = ("yyyy:MM:dd HH:mm:ss"), bool backup = false);
        bool write(Byte[] data, String path, String date, String dateFomat = "yyyy:MM:dd HH:mm:ss", bool backup = false );
        Byte[] read(e_StoragePath path, String name);
        Byte[] read(String path);
        bool delete(e_StoragePath path, String name);
        bool delete(String path);
        String[] fileList(e_StoragePath path);
        String[] fileList(String path);
        String getStoragePath(e_StoragePath path);
        String getUniqueName(String format = "dd.MMM yyyy aahh:mm.ss");
        void IntentImageEditor(String path);
        bool WriteStream(Byte[] data, String path);
        bool WriteStream(Byte[] data, e_StoragePath path, String name);


        void FileWriteTimeStamp(string path, string timestamp = "", string format = ("yyyy:MM:dd HH:mm:ss"));
        string FileReadTimeStamp(string path, string format = ("yyyy:MM:dd HH:mm:ss"));
    }


}
