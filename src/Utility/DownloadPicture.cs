/*
 * Packs a task's pictures into an in-memory zip archive. CreateZip loads the task by the stored id
 * and keeps the pictures that are not explicitly rejected or deactivated. It makes a root folder
 * named from the car registration and one subfolder per picture group, then downloads each picture
 * over HTTP and adds it under its group folder. The root name, each entry name and getArchiveName
 * all come from getCarLicenseNo, which loads the task again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MideFen.Library;
using Ionic.Zip;
using System.Data;
using System.IO;
using System.Net;
using BelteDor.Business.Master;

namespace BelteDor.Business.Utility
{
    public class DownloadPicture
    {
        /// <summary>
        /// The id passed to this instance's constructor, which getTask reads.
        /// </summary>
        private string _taskId;
       

        public DownloadPicture(string id)
        {
            _taskId = id;
        }

        public ZipFile CreateZip()
        {
            return CreateZipClaim();
        }

        private ZipFile CreateZipClaim()
        {
            ZipFile zip = new ZipFile();
            int seqPicture = 0;

            // Entry names that the default zip encoding cannot hold, such as non-ASCII province
            // names, are stored as UTF-8.
            zip.AlternateEncoding = Encoding.GetEncoding("utf-8");
            zip.AlternateEncodingUsage = ZipOption.AsNecessary;

            var fileName = getCarLicenseNo();
            zip.AddDirectoryByName(fileName);
          
            var taskConsumerLogic = new TaskConsumerLogic("th");
            // A null PictureApprove or IsActive counts as true, so only an explicit false excludes
            // a picture. The deferred query is evaluated again in each loop below.
            var data = taskConsumerLogic.GetTaskById(_taskId).TaskPictures.Where(t => (t.PictureApprove == null || t.PictureApprove == true) && (t.IsActive == null || t.IsActive == true));
            List<string> typeImageOrFile = new List<string>();
            foreach (var item in data)
            {
                typeImageOrFile.Add(item.PictureType.PictureGroup);
            }
            typeImageOrFile = typeImageOrFile.Distinct().ToList();

            foreach (var type in typeImageOrFile)
            {
                // Folders are added before any file, so a group whose pictures all lack a path
                // still appears as an empty folder.
                zip.AddDirectoryByName(fileName + "/" + type);
            }

            try
            {
                List<BelteDor.DataAccess.Entity.TaskPicture> taskPics;
                foreach (var type in typeImageOrFile)
                {
                    taskPics = data.Where(t => t.PictureType.PictureGroup == type).ToList();
                    foreach (var pic in taskPics)
                    {
                        // Pictures without a path are skipped without using a number, and the
                        // counter runs across groups: two pictures in the first group get 01 and
                        // 02, and the next group starts at 03.
                        if (pic.PicturePath != null)
                        {
                            seqPicture++;
                            zip = addEntryZipFileClaim(zip, seqPicture, pic.PicturePath, type, fileName + "/" + type);
                        }

                    }
                    taskPics.Clear();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return zip;
        }
        private ZipFile addEntryZipFileClaim(ZipFile zip, Int32 seqNumber, string picturePath, string partCode, string subDirectory)
        {

            string numberPicOrder = string.Empty;
            string picOrderAsName = string.Empty;
            // 01.
            numberPicOrder = addZeroInFrontOfSeq(seqNumber);

            // The host prefix and the stored path are joined as they are, with no separator added.
            string fullPathImage = BelteDor.DataAccess.Configurator.HostPictureConsumer + picturePath;
            byte[] pictureAsByte = getPicture(fullPathImage);

            // AAA1234_1_21.jpg
            picOrderAsName = getCarLicenseNo() + "_" + partCode + "_" + numberPicOrder + ".jpg";



            try
            {
                // The sequence number keeps names unique, since adding an entry name that already
                // exists in the archive throws.
                zip.AddEntry(subDirectory + "\\" + picOrderAsName, pictureAsByte);
            }
            catch (Exception e)
            {
                throw e;
            }
            return zip;
        }
        /// <summary>
        /// Pads to two digits below ten: 7 gives 07, 12 gives 12, 123 gives 123 and 0 gives 00.
        /// </summary>
        private string addZeroInFrontOfSeq(Int32 seqNumber)
        {
            string returnFormat = string.Empty;
            // 1, 2, 3...,9 add " 0 " in front of sequence eg. 01, 02, 03..,09
            if (seqNumber < 10)
            {
                returnFormat = seqNumber.ToString("D2");
            }
            else
            {
                returnFormat = seqNumber.ToString();
            }
            return returnFormat;
        }



        private byte[] getPicture(string imageUrl)
        {
            byte[] bResult;

            HttpWebRequest httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(imageUrl);
            WebResponse webResponse = httpWebRequest.GetResponse();
            Stream stream = webResponse.GetResponseStream();

            using (BinaryReader br = new BinaryReader(stream))
            {
                bResult = ReadAllBytes(br);
                br.Close();
            }

            return bResult;
        }

        /// <summary>
        /// Reads chunks of up to 4096 bytes until Read returns 0, so the body length need not be
        /// known; a 10,000-byte body may arrive as 4096, 4096 and 1808.
        /// </summary>
        public byte[] ReadAllBytes(BinaryReader reader)
        {
            const int bufferSize = 4096;
            using (var ms = new MemoryStream())
            {
                byte[] buffer = new byte[bufferSize];
                int count;
                while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
                    ms.Write(buffer, 0, count);
                return ms.ToArray();
            }
        }




        // General function
        private BelteDor.DataAccess.Entity.Task getTask()
        {
            var taskConsumerLogic = new TaskConsumerLogic("th");
            var data = taskConsumerLogic.GetTaskById(_taskId);

            return data;
        }
        public string removeSpaceOrDash(string str)
        {
            return str.Replace(" ", "").Replace("-", "");
        }
        /// <summary>
        /// Joins front and back registration with a space and adds the province after an
        /// underscore, then strips every space and dash, including those inside the province name.
        /// Front 1AB, back 234 and province X Y give 1AB234_XY; with no province the result ends in
        /// an underscore.
        /// </summary>
        public string getCarLicenseNo()
        {
            var data = getTask();
          
            string carinfo = removeSpaceOrDash(data.CarRegisFront.CheckStringNulltoString("") + " " + data.CarRegisBack.CheckStringNulltoString("")+ "_" + ((data.CarRegisProvince != null) ? data.CarRegisProvince.ProvinceName : ""));

    
            return carinfo;
        }
        public string getArchiveName()
        {

            string fileName = string.Empty;
           

            fileName = string.Format(getCarLicenseNo() + ".zip");

            return fileName;
        }
    }
}
