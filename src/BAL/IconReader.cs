/*
 * Loads image files from the configured folder, shrinks each accepted one to a 32 by 32 GIF
 * thumbnail and passes the bytes to the data-access class for the ICONS table, logging each step.
 * It also wraps the data-access calls that add a launch entry for the shared IconKey and that
 * deactivate outbox documents. ImgDirectory, IconKey and logManager come from the statically
 * imported GlobalVariables, so their values at call time decide which folder is read and which key
 * is written.
 */
using System;
using System.Drawing;
using System.IO;
using static IconFinder.Common.GlobalVariables;

namespace IconFinder.BAL
{
    public class IconReader
    {
        /// <summary>
        /// One data-access instance serves every method; each of its calls opens and disposes its
        /// own database context, so no connection is held between calls.
        /// </summary>
        DAL.UploadIconToDB objUpload = new DAL.UploadIconToDB();
        public IconReader()
        {
            // The folder is captured at construction, so a later change to ImgDirectory does not
            // affect an existing reader.
            objDirectory = new DirectoryInfo(ImgDirectory);
        }
        private DirectoryInfo objDirectory;
        /// <summary>
        /// Lists only files directly in that folder, not its subfolders.
        /// </summary>
        public FileInfo[] ReadFiles()
        {
            return objDirectory.GetFiles();
        }

        public long ConvertToImage(string path, out System.Drawing.Image outImage)
        {
            outImage = null;
            FileStream objFileStream;
            using (objFileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The whole file is copied into memory and the file stream closed, so the image
                // does not keep the file locked; the memory stream is left open because
                // Image.FromStream needs its stream for as long as the image is used.
                byte[] data = new byte[objFileStream.Length];
                objFileStream.Read(data, 0, data.Length);
                MemoryStream objMemoryStream = new System.IO.MemoryStream(data);

                outImage = System.Drawing.Image.FromStream(objMemoryStream);
            }
            // Always returns 0; a read or decode failure surfaces as an exception, not through
            // this value.
            return 0;
        }

        /// <summary>
        /// Abort callback required by GetThumbnailImage; returning false never asks it to stop.
        /// </summary>
        bool ThumbnailImageAbort()
        {
            return false;
        }

        /// <summary>
        /// Create a System.Drawing.Image from a file.
        /// </summary>
        /// <param name= "fileName ">The image file to load</param>
        /// <returns>An instance of System. Drawing. Image.</returns>
        public Image FromFile(string fileName)
        {
            System.Drawing.Image objImage;
            ConvertToImage(fileName, out objImage);
            return objImage;
        }

        public void SaveDynamicLaunch(string ConnectionString)
        {
            // The launch row is inserted only when the check finds no match for the global
            // IconKey, and either outcome is logged with that key.
            if (!objUpload.CheckDynamicLaunchExists(ConnectionString))
            {
                objUpload.InsertDynamicLaunch(ConnectionString);

                logManager.LogMessage(string.Format("{0}-IconKey Saved sucessfully", IconKey), null, Medtech.Global.LogManager.LogType.General);
            }
            else
            {

                logManager.LogMessage(string.Format("{0}-Already Exists", IconKey), null, Medtech.Global.LogManager.LogType.General);
            }
        }
        public void MigrateIconsToDB(string ConnectionString)
        {
            FileInfo[] fn = ReadFiles();
            foreach (var f in fn)
            {
                // Only these extensions, compared case-insensitively, are processed; other files
                // are skipped without a log entry.
                if (f.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".bmp", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".ico", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".tif", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".gif", StringComparison.OrdinalIgnoreCase)
                    || f.Extension.Equals(".bpg", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Image objImg = FromFile(f.FullName);

                        MemoryStream objMemoryStream = new MemoryStream();
                        Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailImageAbort);
                        // The original image is disposed once the thumbnail exists, and the
                        // thumbnail is disposed after being written as GIF, leaving only the
                        // bytes.
                        using (Image objSource = objImg)
                            objImg = objSource.GetThumbnailImage(32, 32, myCallback, IntPtr.Zero);

                        using (objImg)
                            objImg.Save(objMemoryStream, System.Drawing.Imaging.ImageFormat.Gif);

                        byte[] arrImage = objMemoryStream.ToArray();
                        Console.WriteLine(string.Format("Processing {0}", f.Name));

                        logManager.LogMessage(string.Format("Processing {0}", f.Name), null, Medtech.Global.LogManager.LogType.General);

                        // A missing setting converts to false and selects the duplicate-checked
                        // path; a value other than true or false throws FormatException, which the
                        // catch below turns into a skipped file.
                        if (!Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsDuplicateRecordNeedToInsert"]))
                        {
                            // The icon name is the file name up to its first dot, so
                            // arrow.left.png is stored as arrow.
                            if (!objUpload.CheckIsAlreadyExists(ConnectionString, f.Name.Split('.')[0]))
                            {
                                objUpload.InsertIconsToDB(ConnectionString, f.Name.Split('.')[0], arrImage);
                                logManager.LogMessage(string.Format("{0}-Saved Sucessfully", f.Name), null, Medtech.Global.LogManager.LogType.General);
                            }
                            else
                            {
                                Console.WriteLine(string.Format("{0}-Already Exists", f.Name));
                                logManager.LogMessage(string.Format("{0}-Already Exists", f.Name), null, Medtech.Global.LogManager.LogType.General);
                            }
                        }
                        else
                        {
                            objUpload.InsertIconsToDB(ConnectionString, f.Name.Split('.')[0], arrImage);
                        }
                        Console.WriteLine(string.Format("Processed {0}", f.Name));
                        logManager.LogMessage(string.Format("Processed {0}", f.Name), null, Medtech.Global.LogManager.LogType.General);
                    }
                    catch (Exception ex)
                    {
                        // A failure in loading, converting or saving skips only this file; the
                        // loop goes on with the next one.
                        logManager.LogMessage("File Skipped(Error in Processing) :" + ex.Message, ex, Medtech.Global.LogManager.LogType.Error);
                    }
                }

            }
        }
        public void UpdateOutboxDocumentActive(string ConnectionString)
        {
            // Errors from the data-access call are logged and swallowed here, so callers see no
            // exception.
            try
            {
                objUpload.UpdateOutboxDocumentActive(ConnectionString);
            }
            catch (Exception ex)
            {
                logManager.LogMessage("Update Outbox Folder Error :" + ex.Message, ex, Medtech.Global.LogManager.LogType.Error);
            }
        }
    }
}
