/*
 * Collects the shared helpers of one application session around a company's data: a debug log at
 * prive\temp\logTVT.txt, folder creation, copying and deletion, zip extraction, string compression
 * and XML serialization. loadDatas or loadDatas2 pull options and lists through the tvtEVW
 * database object into tvt and pick TVToolsDir and VideosDir from the server mode; the list
 * loaders, the search job files and the media helpers then rely on those fields. Field records
 * (IDRens) go through a cycle: nouvelID or completeID build their items from ChampsDic and the
 * user's rights, sauveID turns edits into a change list, and effectueModifsIDRetour writes the
 * returned row numbers back. Media files are renamed, copied and deleted together with companion
 * files kept in a temp folder beside them. Room bookings are totalled per hour slot and per
 * weekday. AjouteDebug is the common error sink, and many methods catch exceptions and only log
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.BZip2;
using System.Data.SqlServerCe;
using System.Data;
using System.Web.Configuration;
using System.Globalization;


namespace QuaviZo.sources
{   
    public partial class masterTVTClass
    {
        /// <summary>
        /// Company whose options and company levels are loaded; loadDatas and loadDatas2 copy it
        /// into selectedCompaniesLevel, which every later list query uses.
        /// </summary>
        public int myCompanyID;
        /// <summary>
        /// Data container rebuilt by loadDatas; the ASP loaders, regardeSiHeadMediaItemsCree,
        /// MetRensListeDansChamps and completeID read or fill its lists, so loadDatas must run
        /// before them.
        /// </summary>
        public tvtClass tvt;
        /// <summary>
        /// Database object every loader calls; it is never created here, so it must be assigned
        /// before loadDatas, loadDatas2 or the ASP loaders run, and only loadASP_Users checks it
        /// for null.
        /// </summary>
        public TVToolsLocalDatabase tvtEVW;
        /// <summary>
        /// The constructor sets these three directories to the same path; the temp one anchors the
        /// debug log, and the main one anchors the search job files and the fallback for
        /// TVToolsDir.
        /// </summary>
        public string TVToolsLocalDirectory = null;
        public string TVToolsLocalUserDirectory = null;
        public string TVToolsLocalTempDirectory = null;
        /// <summary>
        /// Data and video roots chosen by loadDatas or loadDatas2 from the server mode;
        /// DoSimpleSearch builds its search folders from them.
        /// </summary>
        public string TVToolsDir= "";
        public string VideosDir= "";
        /// <summary>
        /// When true, MetRensListeDansChamps logs how many milliseconds it took.
        /// </summary>
        public bool traceDuration = false;
        public int selectedCompaniesLevel = 0;
        public int IDMachine = 0;
        public string webServiceTVToolsDir = "";
        public string webServiceVideosDir = "";
        /// <summary>
        /// Message table read by getMessage; chargeMessage replaces it as a whole.
        /// </summary>
        public messageFile msgf = new messageFile();
        public TVTUserOptions userOptions = null;
        /// <summary>
        /// Field definitions keyed by field number; nouvelID and completeID iterate and index it,
        /// so it must be filled before either runs.
        /// </summary>
        public Dictionary<int, Champs> ChampsDic = null;
        /// <summary>
        /// List definitions keyed by list number, looked up by MetRensListeDansChamps from a
        /// field's type code.
        /// </summary>
        public Dictionary<int, RensListeDef> RensListeDic = null;
		public int typeDB = 0;
		public string extDB = "mdb";
		public string sqlOptions = "";
		public string sqlPrefix = "";
		/// <summary>
		/// Last mode passed to loadDatas: 1 and 2 take the directories from option slots, 3 from
		/// dataDirectory, any other value from local settings.
		/// </summary>
		public int modeServer = 0;
		/// <summary>
		/// Recomputed by loadDatas and loadDatas2 from the options and passed to configureDebug,
		/// which creates or deletes the log file.
		/// </summary>
		public int debugM = 1;
		/// <summary>
		/// Set to 1 to make UnZip and UnZipOnly stop before the next archive entry; the entry being
		/// written is finished first.
		/// </summary>
		public int cancelOp = 0;
		/// <summary>
		/// Root used for both directories when the server mode is 3, with videos in its "videos"
		/// subfolder.
		/// </summary>
		public string dataDirectory = "";

		/// <summary>
		/// Points all three local directories at path1. When verifie is set it first trims an
		/// oversized log, then creates prive\temp under path1 through creeTousDirectory, which
		/// builds every folder above the last path segment. Any exception is swallowed, so a bad
		/// path leaves the fields assigned but no folder created.
		/// </summary>
		public masterTVTClass(string path1,int modeTemp,bool verifie)
        {
			try
			{
				TVToolsLocalDirectory = path1;
				TVToolsLocalUserDirectory = path1;
				TVToolsLocalTempDirectory = path1;
				if (verifie)
				{
					verifieDebug();
					creeTousDirectory(TVToolsLocalTempDirectory + "\\prive\\temp\\toto.xml");
				}
			}
            catch
			{
            }
		}

		/// <summary>
		/// Toggles the debug log file: fl 0 deletes it, any other value creates it empty when
		/// absent. Errors in either branch are ignored.
		/// </summary>
		public void configureDebug(int fl)
		{
			string filename = TVToolsLocalTempDirectory + "\\prive\\temp\\logTVT.txt";
			if (fl == 0)
			{
				try
				{
					if (isFileExist(filename) == true)
					{
						File.Delete(filename);
					}
				}
				catch
				{
				}
			}
			else
			{
				try
				{
					if (isFileExist(filename) == false)
					{
						StreamWriter w = File.CreateText(filename);
						w.Close();
						w.Dispose();
					}
				}
				catch
				{
				}
			}
		}

        /// <summary>
        /// Deletes the log once it exceeds 2097152 bytes (2 MiB) so it cannot grow without bound; a
        /// missing file makes FileInfo.Length throw, which the empty catch absorbs.
        /// </summary>
        public void verifieDebug()
        {
			try
			{
				string filename = TVToolsLocalTempDirectory + "\\prive\\temp\\logTVT.txt";
				long len = 0;
				FileInfo fi = new FileInfo(filename);
				len = fi.Length;
				if (len > 2097152)
				{
					File.Delete(filename);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Appends one "timestamp:message" line, creating the file when needed; the file is opened
		/// and closed on every call, so nothing stays locked between writes. Failures, such as a
		/// missing prive\temp folder, are swallowed so that logging never breaks the caller.
		/// </summary>
		public void AjouteDebug(string mes)
        {
            try
            {
                StreamWriter swf;
                string filename = TVToolsLocalTempDirectory + "\\prive\\temp\\logTVT.txt";
                if (File.Exists(filename)) swf = File.AppendText(filename);
                else swf = File.CreateText(filename);
                swf.WriteLine(DateTime.Now.ToString() + ":" + mes);
                swf.Flush();
                swf.Close();
                swf.Dispose();
            }
            catch(Exception e)
            {
                string mess = e.Message;
                mess = mess??"";
            }
        }

		/// <summary>
		/// Reports whether a local file exists. Any name starting with "http" counts as present
		/// without a check, and a null or malformed path yields false through the catch.
		/// </summary>
		public bool isFileExist(string filename)
		{
			try
			{
				if (filename.StartsWith("http")) return true;
				FileInfo fif = new FileInfo(filename);
				if (fif.Exists == false) return false;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates one directory when absent; a failure is only logged, so callers carry on even
		/// when nothing was created.
		/// </summary>
		public void TVTCreateDirectory(string dir)
		{
			try
			{
				if (Directory.Exists(dir) == false)
				{
					Directory.CreateDirectory(dir);
				}
			}
			catch
			{
				AjouteDebug("TVTCreateDirectory error");
			}
		}
		/// <summary>
		/// Copies every file of sourceDirName into destDirName, overwriting files of the same name,
		/// and recurses into subfolders only when copySubDirs is true. The destination is created
		/// when missing; exceptions are not caught here and reach the caller.
		/// </summary>
		public void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo dirsource = new DirectoryInfo(sourceDirName);
			DirectoryInfo[] dirs = dirsource.GetDirectories();
			if (!dirsource.Exists)
			{
				AjouteDebug("Source directory does not exist or could not be found: " + sourceDirName);
			}
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}
			FileInfo[] files = dirsource.GetFiles();
			foreach (FileInfo file in files)
			{
				// file.Name is the bare name, so each copy lands directly in destDirName under the
				// same name.
				string temppath = Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, true);
			}
			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath, copySubDirs);
				}
			}
		}

        /// <summary>
        /// Creates every directory on the path to filename but not filename itself, since the last
        /// segment is treated as a file name. A path without any backslash makes Substring(0, -1)
        /// throw, and that error is logged.
        /// </summary>
        public void creeTousDirectory(string filename)
        {
            try
            {
                // The first directory created is one level below the root or share, so a drive or
                // share is never passed to CreateDirectory. "C:\a\b\f.txt" creates "C:\a" then "C:\a\b",
                // and "\\srv\share\d\f.txt" creates "\\srv\share\d".
                string pDir = filename;
                int n;
                if (pDir.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase))
                    n = pDir.IndexOf('\\', 2);
                else n = pDir.IndexOf('\\');
                // ch1 accumulates the path built so far and pDir holds the rest; for a UNC path
                // the first cut keeps only the server part and the block below appends the share
                // before any creation.
                string ch1 = pDir.Substring(0, n);
                pDir = pDir.Substring(n + 1);
                if (n != -1 && filename.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase))
                {
                    n = pDir.IndexOf('\\');
                    ch1 = ch1 + "\\" + pDir.Substring(0, n);
                    pDir = pDir.Substring(n + 1);
                    n = pDir.IndexOf('\\');
                }
                else n = pDir.IndexOf('\\');
                // Each remaining backslash closes a complete folder name, so the loop stops before
                // the trailing file name: "D:\x\y.xml" creates "D:\x" and leaves "y.xml"
                // untouched.
                while (n != -1)
                {
                    ch1 = ch1 + "\\" + pDir.Substring(0, n);
                    pDir = pDir.Substring(n + 1);
                    TVTCreateDirectory(ch1);
                    n = pDir.IndexOf('\\');
                }
            }
            catch (Exception e)
            {

                AjouteDebug("error in creeTousDirectory1: filename=" + filename+" error="+e.Message);
            }
        }

        /// <summary>
        /// Recursively mirrors source into target, overwriting files. An exception is logged once
        /// and ends that call, so the remaining files and subfolders at that level are not copied.
        /// </summary>
        public void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            try
            {
                if (Directory.Exists(target.FullName) == false)
                {
                    Directory.CreateDirectory(target.FullName);
                }

                // Copy each file into it's new directory.
                foreach (FileInfo fi in source.GetFiles())
                {
                    fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
                }

                // Copy each subdirectory using recursion.
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    // CreateSubdirectory also accepts a folder that already exists, so copying
                    // again into the same target works.
                    DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                    CopyAll(diSourceSubDir, nextTargetSubDir);
                }
            }
            catch
            {
                AjouteDebug("CopyAll error");
            }
        }      

        /// <summary>
        /// Extracts the zip at SrcFile into DstFile and returns "" on success or the exception
        /// message on failure. Files are written as entries are read, so files extracted before a
        /// failure stay on disk. Each written file gets the entry's stored modification time.
        /// </summary>
        public string UnZip(string SrcFile, string DstFile, int BufferSize)
        {
            string outmes = "";
			try
			{
				FileStream ins = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
				ZipInputStream zipInputStream = new ZipInputStream(ins);
				byte[] buffer = new byte[BufferSize];
				ZipEntry file;
				while ((file = zipInputStream.GetNextEntry()) != null)
				{ 
					if (cancelOp == 1) break;
					String filePath;
					// Names starting with "tvtools" lose their first 8 characters, the prefix and
					// the separator after it: "tvtools/prive/a.xml" becomes "prive/a.xml", so the
					// archive's top folder maps onto DstFile itself.
					if (file.Name.StartsWith("tvtools", StringComparison.OrdinalIgnoreCase))
					{
						filePath = DstFile + "\\" + file.Name.Substring(8);
					}
					else filePath = DstFile + "\\" + file.Name;
					// Zip entry names use '/', so they are switched to Windows separators before
					// the containment check and folder creation.
					filePath = filePath.Replace('/', '\\');
					// An entry whose resolved path leaves DstFile is logged and skipped:
					// "../x.txt" under "C:\out" gives "C:\out\..\x.txt", which resolves to
					// "C:\x.txt".
					if (!isPathInsideFolder(DstFile, filePath))
					{
						AjouteDebug("UnZip entry skipped: " + file.Name);
						continue;
					}
					// Parent folders are created for each entry, since an entry's folders need not
					// appear in the archive as entries of their own.
					creeTousDirectory(filePath);
					FileStream streamWriter = new FileStream(filePath, FileMode.Create, FileAccess.Write);
					// Copies the entry in BufferSize chunks until Read returns 0; the final Write
					// then writes nothing. BufferSize must be positive.
					while (true)
					{
						int size = zipInputStream.Read(buffer, 0, buffer.Length);
						streamWriter.Write(buffer, 0, size);
						if (size <= 0) break;
					}
					streamWriter.Close();
					FileInfo fi = new FileInfo(filePath);
					// Set after the stream is closed, so no later write can update the
					// modification time again.
					fi.LastWriteTime = file.DateTime;
				}
				zipInputStream.Close();
				ins.Close();
			}
			catch (Exception e)
			{
				outmes = e.Message.ToString();
			}
			return outmes;
        }

		/// <summary>
		/// Extracts only entries whose name, once the 8-character "tvtools" prefix is removed and
		/// slashes become backslashes, equals fileToUnzip ignoring case: "prive\a.xml" matches
		/// "TVTools/prive/a.xml". Returns true when at least one entry was written, and keeps
		/// scanning to the archive's end after a match. There is no try/catch, so a missing archive
		/// or a write error reaches the caller.
		/// </summary>
		public bool UnZipOnly(string SrcFile, string DstFile, int BufferSize, string fileToUnzip)
		{
			bool nbF = false;
			FileStream ins = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
			ZipInputStream zipInputStream = new ZipInputStream(ins);
			byte[] buffer = new byte[BufferSize];
			ZipEntry file;
			while ((file = zipInputStream.GetNextEntry()) != null)
			{
				if (cancelOp == 1) break;
				if (file.Name.StartsWith("tvtools", StringComparison.OrdinalIgnoreCase))
				{
					
					string filePath = file.Name.Substring(8);
					filePath = filePath.Replace('/', '\\');
					// fileToUnzip must therefore be relative to the tvtools folder, use
					// backslashes and have no leading separator.
					if (String.Compare(filePath, fileToUnzip, StringComparison.OrdinalIgnoreCase) == 0)
					{
						filePath = DstFile + "\\" + filePath;
						if (!isPathInsideFolder(DstFile, filePath))
						{
							AjouteDebug("UnZipOnly entry skipped: " + file.Name);
							continue;
						}
						creeTousDirectory(filePath);
						FileStream streamWriter = new FileStream(filePath, FileMode.Create, FileAccess.Write);
						while (true)
						{
							int size = zipInputStream.Read(buffer, 0, buffer.Length);
							streamWriter.Write(buffer, 0, size);
							if (size <= 0) break;
						}
						streamWriter.Close();
						FileInfo fi = new FileInfo(filePath);
						fi.LastWriteTime = file.DateTime;
						nbF = true;
					}
				}
			}
			zipInputStream.Close();
			ins.Close();
			return nbF;
		}

		/// <summary>
		/// Resolves both paths to absolute form and checks that the file lies under the base
		/// folder. An invalid path makes GetFullPath throw and is treated as outside.
		/// </summary>
		private bool isPathInsideFolder(string baseDir, string filePath)
		{
			try
			{
				string root = Path.GetFullPath(baseDir + "\\");
				// The base must end with a backslash before the prefix test, otherwise "C:\out2\f"
				// would pass as inside "C:\out".
				if (!root.EndsWith("\\")) root += "\\";
				string full = Path.GetFullPath(filePath);
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Builds zipName from the files directly inside sPath, no subfolders, each stored under
		/// its bare name with its modification time; thumbs.db is skipped. Each file is read whole
		/// into memory before being written, and exceptions reach the caller.
		/// </summary>
		public void CompressZipDir(string zipName, string sPath)
        {
            ZipOutputStream z = new ZipOutputStream(File.Create(zipName));
            string[] sFile = Directory.GetFiles(sPath);

            foreach (string file in sFile)
            {
                string filename = Path.GetFileName(file);
                if (filename.Equals("thumbs.db", StringComparison.InvariantCultureIgnoreCase)) continue;
                FileInfo fi = new FileInfo(file);
                ZipEntry entry = new ZipEntry(fi.Name);
                FileStream fs = File.OpenRead(file);
                // The buffer holds the whole file, so a file longer than int range makes
                // Convert.ToInt32 throw.
                byte[] buffer = new byte[Convert.ToInt32(fs.Length)];
                fs.Read(buffer, 0, (int)fs.Length);
                entry.DateTime = fi.LastWriteTime;  // Zip up with last modified time of the file. 
                entry.Size = fs.Length;
                fs.Close();
                z.PutNextEntry(entry);
				z.Write(buffer, 0, buffer.Length);
            }
            z.Finish();
            z.Close();
        }

        /// <summary>
        /// Produces base64 text laid out as a 4-byte original UTF-8 length followed by a gzip
        /// stream; DecompressString is its inverse. For "abc" the prefix holds 3 and the gzip data
        /// follows.
        /// </summary>
        public string CompressString(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var ms = new MemoryStream();
            // leaveOpen is true, so disposing the gzip stream, which writes its final block,
            // leaves ms readable for the copy below.
            using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;

            var compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            var gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The length fills the first 4 bytes in BitConverter's machine byte order, which
            // DecompressString reads back with the same class.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Splits off the 4-byte length, gunzips the rest into a buffer of exactly that size and
        /// decodes it as UTF-8. Input not made by CompressString throws from base64 or gzip
        /// decoding, and nothing is caught here.
        /// </summary>
        public string DecompressString(string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (var ms = new MemoryStream())
            {
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                var buffer = new byte[msgLength];

                // Rewinds after the write so the gzip reader starts at the compressed data.
                ms.Position = 0;
                using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                {
                    zip.Read(buffer, 0, buffer.Length);
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }

        /// <summary>
        /// Returns bytes laid out as a 4-byte UTF-8 byte count followed by BZip2 data; only
        /// unzipString reads this back. Unlike CompressString there is no base64 step.
        /// </summary>
        public byte[] zipString(string sBuffer)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = Encoding.UTF8.GetBytes(sBuffer);
            int lenBuffer = buffer.Length;
            //dirty hack, cant get BZip2OutputStream to store length automatically
            BinaryWriter writer = new BinaryWriter(ms, System.Text.Encoding.UTF8);
            // The count goes first so the reader knows how large a buffer to allocate before
            // decompressing.
            writer.Write(lenBuffer);

            BZip2OutputStream bz = new BZip2OutputStream(ms);
            bz.Write(buffer, 0, lenBuffer);
            bz.Flush();
            // ToArray is used because it returns the written bytes whether or not ms was closed
            // along with the compressor.
            bz.Close();
            buffer = ms.ToArray();
            return buffer;
        }

        /// <summary>
        /// Same layout as zipString but with a gzip body; only unzipString2 can read it back.
        /// </summary>
        public byte[] zipString2(string sBuffer)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = Encoding.UTF8.GetBytes(sBuffer);
            int lenBuffer = buffer.Length;
            //dirty hack, cant get BZip2OutputStream to store length automatically
            BinaryWriter writer = new BinaryWriter(ms, System.Text.Encoding.UTF8);
            writer.Write(lenBuffer);

            GZipOutputStream bz = new GZipOutputStream(ms);
            bz.Write(buffer, 0, lenBuffer);
            bz.Flush();
            bz.Close();
            buffer = ms.ToArray();
            return buffer;
        }

        /// <summary>
        /// Reads the 4-byte count, then that many bytes from the BZip2 stream, and decodes them as
        /// UTF-8.
        /// </summary>
        public string unzipString(byte[] compbytes)
        {
            MemoryStream ms = new MemoryStream(compbytes);
            BinaryReader reader = new BinaryReader(ms, System.Text.Encoding.UTF8);
            //dirty hack, cant get BZip2InputStream to know how big the uncompressed data is
            int len = reader.ReadInt32();

            BZip2InputStream bzIn = new BZip2InputStream(ms);
            byte[] buffer = new byte[len];
            bzIn.Read(buffer, 0, buffer.Length);
            bzIn.Close();
            ms.Close();
            string result = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            return result;
        }

        /// <summary>
        /// Inverse of zipString2: the same length prefix, followed by gzip instead of BZip2 data.
        /// </summary>
        public string unzipString2(byte[] compbytes)
        {
            MemoryStream ms = new MemoryStream(compbytes);
            BinaryReader reader = new BinaryReader(ms, System.Text.Encoding.UTF8);
            //dirty hack, cant get BZip2InputStream to know how big the uncompressed data is
            int len = reader.ReadInt32();

            GZipInputStream bzIn = new GZipInputStream(ms);
            byte[] buffer = new byte[len];
            bzIn.Read(buffer, 0, buffer.Length);
            bzIn.Close();
            ms.Close();
            string result = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            return result;
        }

        /// <summary>
        /// Decodes all bytes as UTF-8; SerializeObject uses it to turn the written XML into a
        /// string.
        /// </summary>
        public string UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters,0,characters.Length);
            return (constructedString);
        }


        /// <summary>
        /// Encodes as UTF-8; the deserializers use it to feed XML text to XmlSerializer through a
        /// memory stream.
        /// </summary>
        public Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Reads the whole file, then deserializes it with an XmlSerializer built for pObject's
        /// runtime type. On any failure, such as a missing file or bad XML, the error is logged and
        /// pObject itself is returned, so a caller's default instance comes back.
        /// </summary>
        public Object DeserializeObject(string filename, Object pObject)
        {
            try
            {
                StreamReader swf = new StreamReader(filename);
                string ttt = swf.ReadToEnd();
                swf.Close();
                swf.Dispose();
                // The serializer type comes from pObject, so pObject must be non-null and of the
                // target type.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(ttt));
                return xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                AjouteDebug("Error in DeserializeObject " + e.Message.ToString());
            }
            return pObject;
        }

        /// <summary>
        /// If serialization fails, the file is left untouched. Errors here go to the console,
        /// not the debug log.
        /// </summary>
        public void SerializeObject(Object pObject, string filename)
        {
            String XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType()); 
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented; 
                xs.Serialize(xmlTextWriter, pObject); 
                // The writer's BaseStream is the memory stream passed to it above, so this fetches
                // the buffer holding the XML.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream; 
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());   
            }
            catch(Exception e) 
            { 
                Console.WriteLine("error:" + e.Message.ToString()); 
                return;
            }
            try
            {
                // File.CreateText truncates an existing file before the new XML is written.
                StreamWriter writer = File.CreateText(filename);
                writer.Write(XmlizedString);
                writer.Close();
                writer.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Same XML production as the file overload but returns the text; on failure it logs and
        /// returns "".
        /// </summary>
        public string SerializeObject(Object pObject)
        {
            String XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                AjouteDebug("ERROR2:" + e.Message.ToString());
            }
            return XmlizedString;
        }

        /// <summary>
        /// The filename parameter holds XML text, not a path: it is encoded to UTF-8 and
        /// deserialized as pObject's type. On failure pObject is returned after logging.
        /// </summary>
        public Object DeserializeObjectString(string filename, Object pObject)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(filename));
                return xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                AjouteDebug("ERROR3:" + e.Message.ToString());
            }
            return pObject;
        }

        /// <summary>
        /// Same as DeserializeObjectString but returns null on failure and logs nothing, letting
        /// callers tell a parse failure from a result.
        /// </summary>
        public Object DeserializeObjectStringOrNull(string filename, Object pObject)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(filename));
                return xs.Deserialize(memoryStream);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Entries are "key,text" strings, and the text after the first comma is returned:
        /// "12,Hello" gives "Hello". An entry without a comma comes back whole, because IndexOf
        /// gives -1 and Substring(0) keeps everything. Out-of-range positions give "".
        /// </summary>
        public string getMessage(int param)
        {
            if (msgf == null || msgf.mil == null || msgf.mil.Count == 0) return "messages file not loaded";
			// param is the zero-based position in mil, not the key written before the comma.
			if (param >= 0 && param < msgf.mil.Count)
			{
				string ret = msgf.mil[param];
				int ppp = ret.IndexOf(',');
				string ret1 = ret.Substring(ppp + 1);
				return ret1;
			}
			else
			{
				return "";
			}
        }
        /// <summary>
        /// Replaces msgf with a fresh messageFile before reading, so a missing, empty or unreadable
        /// file leaves a fresh table rather than the previous one.
        /// </summary>
        public void chargeMessage(string filename)
        {
            try
            {
                msgf = new messageFile();
                StreamReader swf = new StreamReader(filename);
                string ttt = swf.ReadToEnd();
                swf.Close();
                swf.Dispose();
                if(ttt!=null && ttt!="")
                {
                    // DeserializeObjectString returns this fresh msgf itself when the XML cannot
                    // be parsed.
                    msgf = (messageFile)DeserializeObjectString(ttt, msgf);
                }
            }
            catch(Exception e)
            {
                AjouteDebug(" executeConfig catch error: " + e.Message.ToString());
            }
        }


        /// <summary>
        /// Ensures tvt.list_mil holds a root item (level 0) of the given type, creating it through
        /// tvtEVW with a default name when absent: 0 Designs, 1 Medias, 2 Groups, 3 Commands, 4
        /// Templates, 5 Databases; any other type gets an empty name.
        /// </summary>
        private void regardeSiHeadMediaItemsCree(int type)
        {
            if (tvt.list_mil == null) tvt.list_mil = new List<MediaItems>();
            bool trouve = false;
            if(tvt.list_mil.Count>0)
            {
                for(int i=0;i<tvt.list_mil.Count;i++)
                {
                    if(tvt.list_mil[i].level==0 && tvt.list_mil[i].type==type)
                    {
                        trouve = true;
                        break;
                    }
                }
            }
            if(trouve==false)
            {
                string si = "";
                switch(type)
                {
                    case 0:si = "Designs";break;
                    case 1:si = "Medias"; break;
                    case 2: si = "Groups"; break;
                    case 3: si = "Commands"; break;
                    case 4: si = "Templates"; break;
                    case 5: si = "Databases"; break;
                }
                // The new root belongs to selectedCompaniesLevel, so that field must be set first,
                // as loadDatas does.
                MediaItems mi = tvtEVW.createMediaItems(0, type, 1, selectedCompaniesLevel, si,"",0,0,"");
                tvt.list_mil.Add(mi);
            }
        }

        /// <summary>
        /// Checks types 0 to 4 in turn.
        /// </summary>
        private void regardeSiHeadMediaItemsCree()
        {
            for(int i=0;i<5;i++)
            {
                regardeSiHeadMediaItemsCree(i);
            }
        }


		/// <summary>
		/// Rebuilds tvt from the database for myCompanyID and fixes TVToolsDir, VideosDir and debug
		/// logging from the options. special 1 stops after options and logging, 2 after company
		/// levels; other values also load schedules, media items, users, fields, categories, lists,
		/// dashboards, messages and languages. Exceptions from tvtEVW are not caught here.
		/// </summary>
		public void loadDatas(int mode, int special, TVTUser user)
		{
			modeServer = mode;
			tvt = new tvtClass();
			// A null result is replaced by default options, so the code below never sees a null
			// tvto.
			tvt.tvto = tvtEVW.chargeOptions(myCompanyID, false);
			if (tvt.tvto == null)
			{
				tvt.tvto = new TVTOptionsEVW();
			}
			// bufMemo2 packs 90 arguments: 1-30 go to bufVX1 as integers, 31-60 to bufSX1 as
			// strings, 61-90 to bufVX2 as integers. An empty argument keeps the array's current
			// value; a non-numeric one makes int.Parse throw out of loadDatas.
			if (tvt.tvto.bufMemo2 != null && tvt.tvto.bufMemo2 != "")
			{
				string bb;
				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt.tvto.bufMemo2, i + 1);
					if (bb != "")
					{
						tvt.tvto.bufVX1[i] = int.Parse(bb);
					}
				}

				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt.tvto.bufMemo2, i + 31);
					if (bb != "")
					{
						tvt.tvto.bufSX1[i] = bb;
					}
				}

				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt.tvto.bufMemo2, i + 61);
					if (bb != "")
					{
						tvt.tvto.bufVX2[i] = int.Parse(bb);
					}
				}
			}
			// bufMemo1 packs 30 string arguments for bufSX2, unpacked the same way.
			if (tvt.tvto.bufMemo1 != null && tvt.tvto.bufMemo1 != "")
			{
				string bb;
				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt.tvto.bufMemo1, i + 1);
					if (bb != "")
					{
						tvt.tvto.bufSX2[i] = bb;
					}
				}
			}
			TVToolsDir = "";
			VideosDir = "";
			// Mode 2 takes the folders from bufSX slots 8 and 9, mode 1 from slots 10 and 11, with
			// a null slot leaving ""; mode 3 uses dataDirectory; any other mode uses
			// tvtoolsLocalDir or, when it is empty, the constructor's path, with videos in its
			// "videos" subfolder.
			switch(modeServer)
			{
				case 2:
				if (tvt.tvto.bufSX[8] != null) TVToolsDir = tvt.tvto.bufSX[8];
				if (tvt.tvto.bufSX[9] != null)
				{
					AjouteDebug("TVT.tvt.tvto.bufSX[9] (P4) = " + tvt.tvto.bufSX[9]);
					VideosDir = tvt.tvto.bufSX[9];
				}
				break;
				case 1:
				if (tvt.tvto.bufSX[10] != null) TVToolsDir = tvt.tvto.bufSX[10];
				if (tvt.tvto.bufSX[11] != null)
				{
						AjouteDebug("TVT.tvt.tvto.bufSX[11] (P5) = " + tvt.tvto.bufSX[11]);
						VideosDir = tvt.tvto.bufSX[11];
				}
				break;
				case 3:
				TVToolsDir = dataDirectory;
				VideosDir = dataDirectory + "\\videos";
				break;
				default:
				string locd = tvt.tvto.tvtoolsLocalDir;
				if(locd==null || locd=="")
				{
					TVToolsDir = TVToolsLocalDirectory;
				}
				else
				{
					TVToolsDir = locd;
				}
				string locv = "";
				if(locv==null || locv=="")
				{
					if(locd==null || locd=="")
					{
						VideosDir = TVToolsLocalDirectory + "\\videos";
						AjouteDebug("VideosDir (P6) = " + VideosDir);
					}
					else
					{
						VideosDir = locd + "\\videos";
					}
				}
				else
				{
					VideosDir = locv;
					AjouteDebug("VideosDir (P8) = " + VideosDir);
				}
				break;
			}
			// Logging is on only when the bit with value 64 of bufVX[3] is set; configureDebug
			// then creates the log file, otherwise it deletes it.
			debugM = 0;
			if ((tvt.tvto.bufVX[3] & 64) == 64)
			{
				debugM = 1;
			}
			configureDebug(debugM);
			// With special 1 the lists stay as a new tvtClass leaves them.
			if (special == 1) return;
			tvt.list_cll = tvtEVW.getCompaniesLevelsList(myCompanyID);
			// selectedCompaniesLevel is reset to myCompanyID here, and every query below and the
			// root-item check use it.
			selectedCompaniesLevel = myCompanyID;
			if (special == 2) return;
			tvt.list_sll = tvtEVW.getScheduleLevelsList(selectedCompaniesLevel, user);
			tvt.list_sgl = tvtEVW.getScheduleGroupsList(selectedCompaniesLevel);
			tvt.list_mil = tvtEVW.getMediaItemsList(selectedCompaniesLevel, user);
			// Missing root items are added only after the media list arrives, so the list ends
			// with root entries for types 0 to 4.
			regardeSiHeadMediaItemsCree();
			tvt.TVTUserL = tvtEVW.getTVTUserList(selectedCompaniesLevel, false);
			tvt.TVTUserGroupL = tvtEVW.getTVTUserGroupList();
			tvt.m_nomsChamps = tvtEVW.chercheChamps();
			// Categories are loaded for the value held in bufVX[28] of the options.
			tvt.m_rensCategory = tvtEVW.chercheCategory(tvt.tvto.bufVX[28]);
			tvt.m_RensListeDef = tvtEVW.chercheListes();
			tvt.list_tvapl = tvtEVW.getTVTDashboardList(selectedCompaniesLevel);
			tvt.list_tvmpl = tvtEVW.getTVTMessageList(selectedCompaniesLevel);
			tvt.list_langues.ldi = tvtEVW.getTVTLangue();
		}

		/// <summary>
		/// Same loading as loadDatas, but into a new tvtClass that is returned while tvt stays
		/// untouched; unlike loadDatas it leaves modeServer alone and adds no missing root items.
		/// It still updates the shared fields TVToolsDir, VideosDir, debugM and
		/// selectedCompaniesLevel, and progress markers go to the log.
		/// </summary>
		public tvtClass loadDatas2(int mode, int special, TVTUser user)
		{
			AjouteDebug("loadDatas P1");
			tvtClass tvt2 = new tvtClass();
			tvt2.tvto = tvtEVW.chargeOptions(myCompanyID, false);
			if (tvt2.tvto == null)
			{
				tvt2.tvto = new TVTOptionsEVW();
			}
			if (tvt2.tvto.bufMemo2 != null && tvt2.tvto.bufMemo2 != "")
			{
				string bb;
				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt2.tvto.bufMemo2, i + 1);
					if (bb != "")
					{
						tvt2.tvto.bufVX1[i] = int.Parse(bb);
					}
				}

				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt2.tvto.bufMemo2, i + 31);
					if (bb != "")
					{
						tvt2.tvto.bufSX1[i] = bb;
					}
				}

				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt2.tvto.bufMemo2, i + 61);
					if (bb != "")
					{
						tvt2.tvto.bufVX2[i] = int.Parse(bb);
					}
				}
			}
			if (tvt2.tvto.bufMemo1 != null && tvt2.tvto.bufMemo1 != "")
			{
				string bb;
				for (int i = 0; i < 30; i++)
				{
					bb = basicParametersClass.getArgument(tvt2.tvto.bufMemo1, i + 1);
					if (bb != "")
					{
						tvt2.tvto.bufSX2[i] = bb;
					}
				}
			}
			string TVToolsDir1 = "";
			string VideosDir1 = "";
			switch (mode)
			{
				case 2:
				if (tvt2.tvto.bufSX[8] != null) TVToolsDir1 = tvt2.tvto.bufSX[8];
				if (tvt2.tvto.bufSX[9] != null)
				{
					VideosDir1 = tvt2.tvto.bufSX[9];
				}
				break;
				case 1:
				if (tvt2.tvto.bufSX[10] != null) TVToolsDir1 = tvt2.tvto.bufSX[10];
				if (tvt2.tvto.bufSX[11] != null)
				{
					VideosDir1 = tvt2.tvto.bufSX[11];
				}
				break;
				case 3:
				TVToolsDir1 = dataDirectory;
				VideosDir1 = dataDirectory + "\\videos";
				break;
				default:
				string locd = tvt2.tvto.tvtoolsLocalDir;
				if (locd == null || locd == "")
				{
					TVToolsDir1 = TVToolsLocalDirectory;
				}
				else
				{
					TVToolsDir1 = locd;
				}
				if (locd == null || locd == "")
				{
					VideosDir1 = TVToolsLocalDirectory + "\\videos";
				}
				else
				{
					VideosDir1 = locd + "\\videos";
				}
				break;
			}
			// Only an actual change of directory is logged, so repeated loads with identical
			// settings add nothing to the log.
			if (TVToolsDir != TVToolsDir1)
			{
				AjouteDebug("loadDatas2 change TVToolsDir from " + TVToolsDir + " to " + TVToolsDir1);
				TVToolsDir = TVToolsDir1;
			}
			if (VideosDir != VideosDir1)
			{
				AjouteDebug("loadDatas2 change VideosDir from " + VideosDir + " to " + VideosDir1);
				VideosDir = VideosDir1;
			}
			debugM = 0;
			if ((tvt2.tvto.bufVX[3] & 64) == 64)
			{
				debugM = 1;
			}
			configureDebug(debugM);
			if (special == 1)
			{
				return tvt2;
			}
			tvt2.list_cll = tvtEVW.getCompaniesLevelsList(myCompanyID);
			selectedCompaniesLevel = myCompanyID;
			if (special == 2) return tvt2;
			AjouteDebug("loadDatas P3");
			tvt2.list_sll = tvtEVW.getScheduleLevelsList(selectedCompaniesLevel, user);
			tvt2.list_sgl = tvtEVW.getScheduleGroupsList(selectedCompaniesLevel);
			AjouteDebug("loadDatas P4");
			tvt2.list_mil = tvtEVW.getMediaItemsList(selectedCompaniesLevel, user);
			AjouteDebug("loadDatas P5");
			tvt2.TVTUserL = tvtEVW.getTVTUserList(selectedCompaniesLevel, false);
			tvt2.TVTUserGroupL = tvtEVW.getTVTUserGroupList();
			tvt2.m_nomsChamps = tvtEVW.chercheChamps();
			tvt2.m_rensCategory = tvtEVW.chercheCategory(tvt2.tvto.bufVX[28]);
			tvt2.m_RensListeDef = tvtEVW.chercheListes();
			AjouteDebug("loadDatas P6");
			tvt2.list_tvapl = tvtEVW.getTVTDashboardList(selectedCompaniesLevel);
			tvt2.list_tvmpl = tvtEVW.getTVTMessageList(selectedCompaniesLevel);
			tvt2.list_langues.ldi = tvtEVW.getTVTLangue();
			AjouteDebug("loadDatas P7");
			return tvt2;
		}

		/// <summary>
		/// Loads options, directories, logging and company levels only; mode 0 takes the
		/// directories from local settings.
		/// </summary>
		public void loadDatasASP()
		{
			loadDatas(0, 2, null);              
		}

		/// <summary>
		/// Refreshes only the user and user-group lists of tvt; each query has its own try, so a
		/// failing first one still lets the second run. tvt must already exist.
		/// </summary>
		public void loadASP_Users()
		{
			if(tvtEVW==null)
			{
				AjouteDebug("loadASP_Users tvtEVW is null!");
			}
			else
			{
				try
				{
					tvt.TVTUserL = tvtEVW.getTVTUserList(selectedCompaniesLevel, false);
				}
				catch (Exception e)
				{
					AjouteDebug("loadASP_Users error: " + e.Message.ToString());
				}
				try
				{
					tvt.TVTUserGroupL = tvtEVW.getTVTUserGroupList();
				}
				catch (Exception e)
				{
					AjouteDebug("loadASP_Users2 error: " + e.Message.ToString());
				}
			}
		}

		/// <summary>
		/// Reloads the list data with a null user; tvt and selectedCompaniesLevel must already be
		/// set, and exceptions reach the caller.
		/// </summary>
		public void loadASP_Lists()
		{
			tvt.list_sll = tvtEVW.getScheduleLevelsList(selectedCompaniesLevel, null);
			tvt.list_sgl = tvtEVW.getScheduleGroupsList(selectedCompaniesLevel);
			tvt.list_mil = tvtEVW.getMediaItemsList(selectedCompaniesLevel, null);           
			tvt.list_tvapl = tvtEVW.getTVTDashboardList(selectedCompaniesLevel);
			tvt.list_tvmpl = tvtEVW.getTVTMessageList(selectedCompaniesLevel); 
            tvt.list_langues.ldi = tvtEVW.getTVTLangue();
		}

		/// <summary>
		/// Appends to l one entry per ".dst" file in TVTDir\prive\Distants, named after the file
		/// without its extension. Each takes as parent the compteur of the first level-0 entry in
		/// l, or 0 when there is none, and a negative compteur -1, -2, ... in file order; its
		/// parameters come from PlayerPCLoad.
		/// </summary>
		public void getPlayerPCList(ref List<ScheduleLevels> l,int companyID,string TVTDir)
		{
			try
			{
				int pere = 0;
				ScheduleLevels sl;
				for(int i=0;i<l.Count;i++)
				{
					sl = l[i];
					if (sl.level == 0)
					{
						// Only the first level-0 entry counts as parent.
						pere = sl.compteur;
						break;
					}
				}
				int n = 1;
				string dpath = TVTDir + "\\prive\\Distants";
				// A missing Distants folder makes GetFiles throw; the inner empty catch then
				// leaves l with its original entries only.
				try
				{
					string[] filePaths2 = Directory.GetFiles(dpath);
					foreach (string filePath2 in filePaths2)
					{
						string rfilename = filePath2.Substring(filePath2.LastIndexOf('\\') + 1);
						int ippp = rfilename.LastIndexOf('.');
						string extension = rfilename.Substring(ippp + 1);
						// The extension test is case-sensitive, so "x.DST" is ignored.
						if (extension == "dst")
						{
							extension = rfilename.Substring(0,ippp);
							sl = new ScheduleLevels();
							sl.type = 0;
							sl.name = extension;
							sl.company_ID = companyID;
							sl.level = pere;
							// n is incremented after use, so the first file gets -1.
							sl.compteur =  - n++;
							PlayerPCLoad(ref sl,TVTDir);
							l.Add(sl);
						}
					}
				}
				catch
				{
				}
			}
			catch(Exception e)
			{
                AjouteDebug("getPlayerPCList error: " + e.Message.ToString());
			}
		}

		/// <summary>
		/// Reads dir\prive\Distants\&lt;name&gt;.dst in the system default encoding and splits each
		/// line at its first comma: the text before goes to playerPCParamsCom, the text after to
		/// playerPCParamsVal, so "a,b,c" gives "a" and "b,c". Lines without a comma are dropped;
		/// errors are logged and leave the lists as built so far.
		/// </summary>
		public void PlayerPCLoad(ref ScheduleLevels l,string dir)
		{
			try
			{
				string filename = dir + "\\prive\\Distants\\" + l.name + ".dst";
				StreamReader swf = new StreamReader(filename, Encoding.Default);
				string ttt = swf.ReadToEnd();
				swf.Close();
				swf.Dispose();
				l.playerPCParamsCom = new List<string>();
				l.playerPCParamsVal = new List<string>();
				StringReader reader = new StringReader(ttt);
				while (true)
				{
					string line4 = reader.ReadLine();
					if (line4 != null)
					{
						int indexOf2 = line4.IndexOf(',');
						if (indexOf2 != -1)
						{
							l.playerPCParamsCom.Add(line4.Substring(0, indexOf2));
							l.playerPCParamsVal.Add(line4.Substring(indexOf2 + 1));
						}
					}
					else break;
				}
				reader.Close();
				reader.Dispose();
			}
			catch(Exception e)
			{
                AjouteDebug("PlayerPCLoad error: " + e.Message.ToString());
			}
		}

		/// <summary>
		/// Builds a new IDRens numbered numIDRens with one empty item per field in ChampsDic, each
		/// linked to its Champs and type, then sorted by ChampsComparer. A failing sort is ignored
		/// and leaves dictionary order; any other failure, such as ChampsDic being null, is logged
		/// and returns null.
		/// </summary>
		public IDRens nouvelID(int numIDRens)
        {
			IDRens nid;
            try
            {
                nid = new IDRens();
                nid._numIDRens = numIDRens;
                // Dictionary key order decides the item order before sorting.
                foreach (Int32 key in ChampsDic.Keys)
                {
                    int trouve = 0;
                    if (nid._lid.Count > 0)
                    {
                        int iii = 0;
                        for (; iii < nid._lid.Count; iii++)
                        {
                            IDRensItem ri = nid._lid[iii];
                            if (ri._numeroChamp == key)
                            {
                                trouve = 1;
                                break;
                            }
                        }
                    }
                    if (trouve == 0)
                    {
                        IDRensItem ri = new IDRensItem();
                        ri._numeroChamp = key;
                        ri._numIDRens = numIDRens;
                        nid._lid.Add(ri);
                    }
                }
                if (nid._lid.Count > 0)
                {
                    int iii = 0;
                    for (; iii < nid._lid.Count; iii++)
                    {
                        IDRensItem ri = nid._lid[iii];
                        // Every item here was made from a ChampsDic key, so this lookup finds each
                        // one.
                        ri._champs = ChampsDic[ri._numeroChamp];
                        ri._typeChamp = ri._champs._typeChamp;
                    }
                    ChampsComparer cc = new ChampsComparer();
                    try
                    {
                        nid._lid.Sort(cc);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                if(e.Message!=null) AjouteDebug("sauveOptions error:" + e.Message);
                return null;
            }

            return nid;
        }

        /// <summary>
        /// Attaches list definitions to fields by type code: types 41-79 use RensListeDic[type -
        /// 40] and types 101-139 use RensListeDic[type - 100], so 45 and 105 both refer to list 5.
        /// A missing key sets the field's list to null and logs; tvt.m_nomsChamps and RensListeDic
        /// must be loaded first.
        /// </summary>
        public void MetRensListeDansChamps()
        {
            // Masking with Int32.MaxValue keeps the tick value non-negative.
            int tempsDebut = (Environment.TickCount & Int32.MaxValue);
            for (int i = 0; i < tvt.m_nomsChamps.Count; i++)
            {
                Champs ci = tvt.m_nomsChamps[i];

                if (ci._typeChamp > 40 && ci._typeChamp < 80)
                {
                    try
                    {
                        ci._listeDef = RensListeDic[ci._typeChamp - 40];
                    }
                    catch (Exception e)
                    {
                        ci._listeDef = null;
                        AjouteDebug("MetRensListeDansChamps ERROR:" + e.Message);
                    }

                }
                else
                {
                    if (ci._typeChamp > 100 && ci._typeChamp < 140)
                    {
                        try
                        {
                            ci._listeDef = RensListeDic[ci._typeChamp - 100];
                        }
                        catch (Exception e)
                        {
                            ci._listeDef = null;
                            AjouteDebug("MetRensListeDansChamps1 ERROR:" + e.Message);
                        }

                    }
                }
            }
            if (traceDuration)
            {
                int tempsEcoule = (Environment.TickCount & Int32.MaxValue) - tempsDebut;
                AjouteDebug("MetRensListeDansChamps: duration: " + tempsEcoule.ToString() + "ms");
            }
        }

		/// <summary>
		/// A field is visible to everyone when no user is given, when the user's flag has bit 1
		/// set, or when the field is not closed (_forbidOpen false). A closed field is visible only
		/// to users whose Compteur appears in its rights list. Any exception yields true.
		/// </summary>
		public bool regardeSiChampVisible(TVTUser myTVTUser, Champs mi)
		{
			bool res = true;
			if (myTVTUser == null) return true;
			if ((myTVTUser.flag & 1) == 1) return true;
			try
			{
				if (mi._forbidOpen)
				{
					res = false;
					if (mi._slRightL != null && mi._slRightL.Count > 0)
					{
						for(int i = 0;i<mi._slRightL.Count;i++)
						{
							SElementRights ri = mi._slRightL[i];
							if(ri._userID==myTVTUser.Compteur)
							{
								res = true;
								break;
							}
						} 
					}
					if (res == false) return false;
				}
			}
			catch(Exception e)
			{
                if (e.Message != null) AjouteDebug("regardeSiChampVisible error:" + e.Message.ToString());
			}
			return true;	
		}

		/// <summary>
		/// Same structure as regardeSiChampVisible, but a listed user may edit a closed field only
		/// when the rights entry has _right 0; the first entry for that user decides, and having no
		/// entry means no editing.
		/// </summary>
		public bool regardeSiChampModifiable(TVTUser myTVTUser, Champs mi)
		{
			bool res = true;
			if (myTVTUser == null) return true;
			if ((myTVTUser.flag & 1) == 1) return true;
			try
			{
				if (mi._forbidOpen)
				{
					res = false;
					if (mi._slRightL != null && mi._slRightL.Count > 0)
					{
						for(int i = 0;i<mi._slRightL.Count;i++)
						{
							SElementRights ri = mi._slRightL[i];
							if(ri._userID==myTVTUser.Compteur)
							{
								if(ri._right==0) res = true;
								break;
							}
						} 
					}
					if (res == false) return false;
				}
			}
			catch(Exception e)
			{
                if (e.Message != null) AjouteDebug("regardeSiChampVisible error:" + e.Message.ToString());
			}
			return true;	
		}

		/// <summary>
		/// Brings idr in line with ChampsDic, mi's category and the user's rights. The first pass
		/// adds a blank item for each visible applicable field that lacks one and removes the item
		/// of a hidden field. The second pass drops items whose field is missing or belongs to
		/// another category, links the rest to their Champs, fills computed values and sorts.
		/// Errors are logged.
		/// </summary>
		public void completeID(TVTUser myTVTUser, IDRens idr, MediaItems mi)
		{
			int iii = 0;
			try
			{
				foreach (Int32 key in ChampsDic.Keys)
				{
					Champs ch = ChampsDic[key];
					// Fields with category 0 apply to every media item; others only to media items
					// with the same _typeIDRens.
					if (ch.typeCategorieID == 0 || ch.typeCategorieID == mi._typeIDRens)
					{

						int trouve = 0;
						if (idr._lid.Count > 0)
						{
							iii = 0;
							for (; iii < idr._lid.Count; iii++)
							{
								IDRensItem ri = idr._lid[iii];
								if (ri._numeroChamp == key)
								{
									trouve = 1;
									break;
								}
							}
						}
						// A hidden field's existing item is removed, so the caller never receives
						// it.
						bool estVisible = regardeSiChampVisible(myTVTUser, ChampsDic[key]);
						if (estVisible == true)
						{
							if (trouve == 0)
							{
								IDRensItem ri = new IDRensItem();
								ri._numeroChamp = key;
								ri._numIDRens = idr._numIDRens;
								idr._lid.Add(ri);
							}
						}
						else
						{
							if (trouve == 1)
							{
								// iii still indexes the matching item because the search above
								// broke on it; when nothing matched, trouve is 0 and no removal
								// happens.
								idr._lid.Remove(idr._lid[iii]);
							}
						}
					}
				}
				if (idr._lid.Count > 0)
				{
					// Walking from the end keeps the indexes of items not yet visited valid when
					// one is removed.
					iii = idr._lid.Count - 1;
					for (; iii >= 0; iii--)
					{
						IDRensItem ri = idr._lid[iii];
						bool trouve = false;
						foreach (Int32 key in ChampsDic.Keys)
						{
							if (ri._numeroChamp == key)
							{
								Champs ch = ChampsDic[key];
								if (ch.typeCategorieID == 0 || ch.typeCategorieID == mi._typeIDRens)
								{
									trouve = true;
								}
								break;

							}
						}
						if (trouve == false)
						{
							idr._lid.Remove(idr._lid[iii]);
						}
						else
						{
							ri._champs = ChampsDic[ri._numeroChamp];
							ri._typeChamp = ri._champs._typeChamp;
							switch (ri._typeChamp)
							{
								// Type 6 items without a value take the _catOrder of the category
								// whose _catNum equals mi._typeIDRens; when several match, the
								// last one wins.
								case 6://category
								{
									if (ri._rensNum == 0)
									{
										if (tvt.m_rensCategory != null && tvt.m_rensCategory.Count > 0)
										{
											for (int j = 0; j < tvt.m_rensCategory.Count; j++)
											{
												if (tvt.m_rensCategory[j]._catNum == mi._typeIDRens)
												{
													ri._rensNum = tvt.m_rensCategory[j]._catOrder;
												}
											}
										}
									}
								}
								break;
								// Types 11 and 12 are always rewritten from the media item's
								// creation and last-modified times, formatted day/month/year
								// hours:minutes with the fr-FR culture.
								case 11:
								DateTime da = mi.created;
								AjouteDebug("chargeID created: " + mi.created.ToString());
								CultureInfo cc = new CultureInfo("fr-FR");
								ri._rensString = mi.created.ToString("dd/MM/yyyy HH:mm",cc);
								break;
								case 12:
									DateTime dd = mi.lastModified;
									CultureInfo cl = new CultureInfo("fr-FR");
									AjouteDebug("chargeID lastModified: " + mi.lastModified.ToString());
									ri._rensString = mi.lastModified.ToString("dd/MM/yyyy HH:mm",cl);
									break;
							}
						}
					}

					ChampsComparer comparer = new ChampsComparer();
					try
					{
						idr._lid.Sort(comparer);
					}
					catch
					{
					}
				}
			}
			catch(Exception e)
			{
				if(e.Message!=null) AjouteDebug("chargeID error:" + e.Message);
			}
		}

		/// <summary>
		/// Compares newID with oldID item by item at the same index and returns a valiseAModifID of
		/// delete, modify and insert lines for fields the user may edit, or null when nothing
		/// changed, newID is empty or its number is 0. oldID must have at least as many items, in
		/// the same order. Items marked mode 4 here are cleared later by effectueModifsIDRetour.
		/// </summary>
		public valiseAModifID sauveID(TVTUser myTVTUser, IDRens newID, IDRens oldID)
		{
			valiseAModifIDLigne lig;
			valiseAModifID valA = null;
			// null signals that there is nothing to send.
			if (newID == null || newID._lid.Count == 0) return null;
			if (newID.numIDRens == 0) return null;
			for (int i = 0; i < newID._lid.Count; i++)
			{
				// Fields the user may not edit are skipped even when their values differ.
				bool estVisible = regardeSiChampModifiable(myTVTUser, newID._lid[i]._champs);
				if (estVisible == true)
				{
					IDRensItem ric2 = newID._lid[i];
					IDRensItem ric3 = oldID._lid[i];
					int tCham = ric2._champs._typeChamp;
					// Types 101-139 are compared and sent as text, like type 0.
					if (tCham > 100 && tCham < 140) tCham = 0;
					switch (tCham)
					{
						// Types 11 and 12 come from the media item's dates and are never saved.
						case 11:
						case 12:
							break;
						case 0:
						case 4:
						case 8:
							// Text fields: emptying a stored item (mode 1) gives a delete and
							// marks the item mode 4; a non-empty value gives a modify for a stored
							// item and an insert otherwise. Line type 3 is used for field type 4,
							// 1 for the others; emptying an unstored item only logs.
							if (ric2._rensString != ric3._rensString)
							{
								if (valA == null)
								{
									valA = new valiseAModifID();
									valA.numIDRens = newID._numIDRens;
								}
								// null and "" both count as an empty text.
								if (ric2._rensString == null || ric2._rensString == "")
								{
									if (ric2._mode == 1)
									{
										ric2._mode = 4;
										lig = new valiseAModifIDLigne();
										lig.commande = 1; // delete
										if(tCham==4) lig.typeChamp = 3; else lig.typeChamp = 1; // string
										lig.numIDRensItem = ric2._numIDRensItem;
										valA.val.Add(lig);
									}
									else
									{
										AjouteDebug("Missing Case 1");
									}
								}
								else
								{
									if (ric2._mode == 1)
									{
										lig = new valiseAModifIDLigne();
										lig.commande = 2; // modify
										if (tCham == 4) lig.typeChamp = 3; else lig.typeChamp = 1; // string
										lig.numIDRensItem = ric2.numIDRensItem;
										lig.str = ric2._rensString;
										valA.val.Add(lig);
									}
									else
									{
										lig = new valiseAModifIDLigne();
										lig.commande = 3; // insert
										if (tCham == 4) lig.typeChamp = 3; else lig.typeChamp = 1; // string
										lig.numID = newID.numIDRens;
										lig.numeroChamp = ric2.numeroChamp;
										lig.str = ric2.rensString;
										// placeDansLID records the item's index so
										// effectueModifsIDRetour can store the row number returned
										// for this insert.
										lig.placeDansLID = i;
										valA.val.Add(lig);
									}
								}
							}
							break;
						default:
							// Numeric fields are sent when the value changed or the item is in
							// mode 0, even if unchanged. List fields (41-79) whose value is 0
							// first take the list's default value when that is non-zero.
							if (ric2._rensNum != ric3._rensNum || ric2._mode == 0)
							{
								if (tCham > 40 && tCham < 80)
								{
									if (ric2._champs.listeDef != null && ric2._champs.listeDef._defaultValue != 0 && ric2._rensNum == 0)
									{
										ric2._rensNum = ric2._champs.listeDef._defaultValue;
									}
								}
								if (valA == null)
								{
									valA = new valiseAModifID();
									valA.numIDRens = newID._numIDRens;
								}
								if (ric2._mode == 1)
								{
									lig = new valiseAModifIDLigne();
									lig.commande = 2; // modify
									lig.typeChamp = 2; // integer
									lig.numIDRensItem = ric2.numIDRensItem;
									lig.num = ric2._rensNum;
									valA.val.Add(lig);
								}
								else
								{
									lig = new valiseAModifIDLigne();
									lig.commande = 3; // insert
									lig.typeChamp = 2; // integer
									lig.numID = newID.numIDRens;
									lig.numeroChamp = ric2.numeroChamp;
									lig.num = ric2._rensNum;
									lig.placeDansLID = i;
									valA.val.Add(lig);
								}
							}
							break;
						case 5:
							// Date fields treat the sentinel value checked below as empty:
							// clearing a stored date gives a delete and marks mode 4, other
							// changes give a modify or an insert.
							if (ric2._rensDate != ric3._rensDate)
							{
								if (valA == null)
								{
									valA = new valiseAModifID();
									valA.numIDRens = newID._numIDRens;
								}
								if (ric2._rensDate == new DateTime(1900, 1, 1))
								{
									if (ric2._mode == 1)
									{
										ric2._mode = 4;
										lig = new valiseAModifIDLigne();
										lig.commande = 1; // delete
										lig.typeChamp = 5; // date
										lig.numIDRensItem = ric2._numIDRensItem;
										valA.val.Add(lig);
									}
									else
									{
										AjouteDebug("Missing Case 1");
									}
								}
								else
								{
									if (ric2._mode == 1)
									{
										lig = new valiseAModifIDLigne();
										lig.commande = 2; // modify
										lig.typeChamp = 5; // date
										lig.numIDRensItem = ric2.numIDRensItem;
										// Only year, month and day are kept, so any time of day in
										// the edited value is dropped.
										lig.date = new DateTime(ric2._rensDate.Year, ric2._rensDate.Month, ric2._rensDate.Day);
										valA.val.Add(lig);
									}
									else
									{
										lig = new valiseAModifIDLigne();
										lig.commande = 3; // insert
										lig.typeChamp = 5; // date
										lig.numID = newID.numIDRens;
										lig.numeroChamp = ric2.numeroChamp;
										lig.date = new DateTime(ric2._rensDate.Year, ric2._rensDate.Month, ric2._rensDate.Day);
										lig.placeDansLID = i;
										valA.val.Add(lig);
									}
								}
							}
							break;
					}
				}
			}
			return valA;
		}

		/// <summary>
		/// Applies a save result to newID: each result line writes its compteur into the item at
		/// its placeDansLID and marks that item mode 1. Items in mode 4 are then reset to mode 0
		/// with empty values: the date sentinel, 0 and "". Nothing happens when either argument is
		/// null or empty.
		/// </summary>
		public void effectueModifsIDRetour(IDRens newID, valiseAModifRes res)
		{
			if (newID == null || newID._lid.Count == 0 || res == null || res.ligne == null || res.ligne.Count == 0) return;
			for (int i = 0; i < res.ligne.Count; i++)
			{
				int plac = res.ligne[i].placeDansLID;
				// A line whose index lies outside newID is ignored rather than throwing.
				if (plac < newID._lid.Count)
				{
					IDRensItem ri = newID._lid[plac];
					ri._numIDRensItem = res.ligne[i].compteur;
					ri._mode = 1;
				}
			}
			for (int i = 0; i < newID._lid.Count; i++)
			{
				IDRensItem ri = newID._lid[i];
				if (ri._mode == 4)
				{
					ri._mode = 0;
					ri._rensDate = new DateTime(1900, 1, 1);  
					ri._rensNum = 0;
					ri._rensString = "";                         
				}
			}
		}

		/// <summary>
		/// Recursively collects picture files under sDir, skipping "temp" subfolders, and stores
		/// each path relative to Racine: with Racine "D:\r\pictures", "D:\r\pictures\a\b.jpg" is
		/// stored as "a\b.jpg". sDir must lie inside Racine. An error is logged and ends the scan
		/// of that folder.
		/// </summary>
		public void DirSearchPictures(string Racine, string sDir, ref List<string> l)
		{
			try
			{
				string[] filePaths2 = Directory.GetFiles(sDir);
				foreach (string filePath2 in filePaths2)
				{
					// Folder metadata files, names starting with "~" and extensions beginning with
					// ".cos" are never listed.
					bool CopieVrai2 = true;
					string rfilename = Path.GetFileName(filePath2);
					if (rfilename.Equals("thumbs.db", StringComparison.InvariantCultureIgnoreCase))
					{
						CopieVrai2 = false;
					}
					if (rfilename.Equals("desktop.ini", StringComparison.InvariantCultureIgnoreCase))
					{
						CopieVrai2 = false;
					}
					if (rfilename.Equals(".DS_Store", StringComparison.InvariantCultureIgnoreCase))
					{
						CopieVrai2 = false;
					}
					if (rfilename.Equals(".index", StringComparison.InvariantCultureIgnoreCase))
					{
						CopieVrai2 = false;
					}
					rfilename = Path.GetFileNameWithoutExtension(filePath2);
					if (rfilename.StartsWith("~"))
					{
						CopieVrai2 = false;
					}
					rfilename = Path.GetExtension(filePath2);
					if (rfilename.StartsWith(".cos", StringComparison.InvariantCultureIgnoreCase)) CopieVrai2 = false;
					if (rfilename.StartsWith("."))
					{
						rfilename = rfilename.Substring(1);
					}
					// Accepted extensions are compared case-insensitively without the dot.
					if (CopieVrai2 == true)
					{
						List<string> list = new List<string>();
						list.Add("tga");
 						list.Add("cr2");
						list.Add("tif");
						list.Add("jpeg");
						list.Add("jpg");
						list.Add("png");
						list.Add("bmp");
						list.Add("gif");
						list.Add("tiff");
						list.Add("swf");
						for (int j = 0; j < list.Count; j++)
						{
							if (rfilename.Equals(list[j], StringComparison.InvariantCultureIgnoreCase))
							{
								// Racine.Length + 1 skips the root and the backslash after it.
								int lg = Racine.Length;
								rfilename = filePath2.Substring(lg + 1);
								l.Add(rfilename);
								break;
							}
						}
					}
				}
				string[] directories = Directory.GetDirectories(sDir);
				foreach (string directory in directories)
				{
					bool CopieVrai2 = true;
					string dirname = Path.GetFileName(directory);
					if (dirname.Equals("temp", StringComparison.InvariantCultureIgnoreCase))
					{
						CopieVrai2 = false;
					}
					if (CopieVrai2) DirSearchPictures(Racine, directory, ref l);
				}
			}
			catch (System.Exception excpt)
			{
				AjouteDebug(excpt.Message);
			}
		}

        /// <summary>
        /// Returns the picture list of source\IDs\&lt;compteur&gt;\pictures, or null when that
        /// folder is missing or holds no pictures, so callers test for null rather than for an
        /// empty list.
        /// </summary>
        public List<string> testeSiDirectoryPicturesExiste(int compteur, string source)
        {
            List<string> fichiersCor = null;
            try
            {
                string pDir0 = source + "\\IDs\\" + compteur + "\\pictures";
                if (Directory.Exists(pDir0))
                {
                    fichiersCor = new List<string>();
                    this.DirSearchPictures(pDir0, pDir0, ref fichiersCor);
                    if (fichiersCor.Count == 0)
                        fichiersCor = null;
                }

            }
            catch (Exception e)
            {
                AjouteDebug("testeSiDirectoryPicturesExiste error: " + e.Message.ToString());
            }
            return fichiersCor;
        }

        /// <summary>
        /// Like DirSearchPictures but lists attached files of any extension, skipping the same
        /// system files, fiche.txt, and the "temp" and "pictures" subfolders. Every folder visited
        /// is logged.
        /// </summary>
        public void DirSearchFichiersAttaches(string Racine, string sDir, ref List<string> l)
        {
            try
            {
                AjouteDebug("DirSearchFichiersAttaches Racine= " + Racine + "  sDir= " + sDir);
                string[] filePaths2 = Directory.GetFiles(sDir);
                foreach (string filePath2 in filePaths2)
                {
                    bool CopieVrai2 = true;
                    string rfilename = Path.GetFileName(filePath2);
                    if (rfilename.Equals("thumbs.db", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals("desktop.ini", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals(".DS_Store", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals(".index", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    rfilename = Path.GetFileNameWithoutExtension(filePath2);
                    if (rfilename.StartsWith("~"))
                    {
                        CopieVrai2 = false;
                    }
                    rfilename = Path.GetFileName(filePath2);
                    if (rfilename.Equals("fiche.txt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (CopieVrai2 == true)
                    {
                        int lg = Racine.Length;
                        rfilename = filePath2.Substring(lg + 1);
                        l.Add(rfilename);
                    }
                }
                string[] directories = Directory.GetDirectories(sDir);
                foreach (string directory in directories)
                {
                    bool CopieVrai2 = true;
                    string dirname = Path.GetFileName(directory);
                    if (dirname.Equals("temp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (dirname.Equals("pictures", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (CopieVrai2) DirSearchFichiersAttaches(Racine, directory, ref l);
                }
            }
            catch (System.Exception excpt)
            {
                AjouteDebug(excpt.Message);
            }
        }

        /// <summary>
        /// Creates dir when missing, then lists the files under dir\&lt;compteur&gt; relative to
        /// that folder. When that subfolder does not exist the search logs the error and an empty
        /// list comes back.
        /// </summary>
        public List<string> chercheListeFichiersAttaches(string dir, int compteur)
        {
            if (Directory.Exists(dir) == false)
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch
                {
                    AjouteDebug("chercheListeFichiersAttaches error");
                }
            }

            List<string> l = new List<string>();
            string temp1 = dir + "\\" + compteur.ToString();
            AjouteDebug("chercheListeFichiersAttaches dirname=" + temp1);
            DirSearchFichiersAttaches(temp1, temp1, ref l);
            return l;
        }

        /// <summary>
        /// Classifies a file by extension, case-insensitively: 2 for image formats, 3 for audio, 4
        /// for the listed document and application files, 1 for anything else, including names
        /// without an extension. "psd" counts as an image here but is not listed by
        /// DirSearchPictures.
        /// </summary>
        public int retourneTypeMedia(string filename)
        {
            string extension = Path.GetExtension(filename);
            if (extension.StartsWith(".")) extension = extension.Substring(1);
            List<string> list = new List<string>();
            list.Add("tga");
            list.Add("psd");
            list.Add("cr2");
            list.Add("tif");
            list.Add("jpeg");
            list.Add("jpg");
            list.Add("png");
            list.Add("bmp");
            list.Add("gif");
            list.Add("tiff");
            list.Add("swf");
            for (int j = 0; j < list.Count; j++)
            {
                if (extension.Equals(list[j],StringComparison.InvariantCultureIgnoreCase))
                {
                    return 2;
                }
            }
            list = new List<string>();
            list.Add("aif");
            list.Add("mp3");
            list.Add("wav");
            list.Add("wma");
            for (int j = 0; j < list.Count; j++)
            {
                if (extension.Equals(list[j],StringComparison.InvariantCultureIgnoreCase))
                {
                    return 3;
                }
            }
            list = new List<string>();
            list.Add("doc");
            list.Add("docx");
            list.Add("xls");
            list.Add("xlsx");
            list.Add("xlsm");
            list.Add("xlsmx");
            list.Add("ppt");
            list.Add("pptx");
            list.Add("ppt");
            list.Add("ppsx");
            list.Add("pdf");
            list.Add("txt");
            list.Add("indd");
            list.Add("eps");
            list.Add("ai");
            list.Add("exe");
            list.Add("dmg");
            list.Add("aep");
            list.Add("prproj");
            list.Add("etc");
            for (int j = 0; j < list.Count; j++)
            {
                if (extension.Equals(list[j],StringComparison.InvariantCultureIgnoreCase))
                {
                    return 4;
                }
            }

            return 1;
        }

		/// <summary>
		/// Deletes dirname with all its contents and returns "" or the error message; a missing
		/// folder returns "" untouched. With reCreate an empty folder is recreated even after an IO
		/// failure, since CreateDirectory leaves an existing folder as it is; errors other than
		/// IOException skip the recreation.
		/// </summary>
		public string deleteDirectory(string dirname,bool reCreate)
		{
			string errors = "";
			try
			{
				if (Directory.Exists(dirname))
				{
					try
					{
						Directory.Delete(dirname, true);
					}
					catch (System.IO.IOException e)
					{
						AjouteDebug("deleteDirectory error");
						if(e.Message!=null) errors = e.Message;
					}
					if (reCreate) Directory.CreateDirectory(dirname);
				}
			}
			catch (Exception e)
			{
				if(e.Message!=null) errors = e.Message;
			}
			return errors;
		}

        /// <summary>
        /// Moves or renames a folder; a failure is only logged, so callers cannot detect it.
        /// </summary>
        public void  renameDirectory(string oldName,string dirname)
        {
 	        try
			{
				Directory.Move(oldName,dirname);
			}
			catch
			{
				AjouteDebug("renameDirectory error");
			} 			 
        }
        
        /// <summary>
        /// Empties dirname, creating it when missing: files first, then each subfolder through
        /// deleteDirectory. Failures are skipped; the result holds the last file error or, when
        /// there is none, the first subfolder error, and "" means everything was removed.
        /// </summary>
        public string deleteContentDirectory(string dirname)
        {
            string errors = "";
            try
            {
                if (!Directory.Exists(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }
                else
                {
                    var files = Directory.GetFiles(dirname);
                    foreach (string s in files)
                    {
                        try
                        {
                            File.Delete(s);
                        }
                        catch (Exception e)
                        {
                            if(e.Message!=null) errors = e.Message;
                        }
                    }
                    var dirs2 = Directory.GetDirectories(dirname);
                    foreach (string s in dirs2)
                    {
                        string s1 = deleteDirectory(s,false);
                        if (errors == "") errors = s1;
                    }
                }
                 
            }
            catch(Exception e)
			{
				if(e.Message!=null) errors = e.Message;
			}
            return errors;
        }

		/// <summary>
		/// Deletes the files directly in dirname whose extension equals ext exactly, dot included
		/// and case-sensitive: ".tmp" matches "a.tmp" but not "a.TMP". Subfolders are untouched,
		/// and a missing folder is created instead.
		/// </summary>
		public string deleteContentDirectoryPattern(string dirname, string ext)
		{
			string errors = "";
			try
			{
				if (!Directory.Exists(dirname))
				{
					Directory.CreateDirectory(dirname);
				}
				else
				{
					var files = Directory.GetFiles(dirname);
					foreach (string s in files)
					{
						string ss = Path.GetExtension(s);
						if (ss == ext)
						{
							try
							{
								File.Delete(s);
							}
							catch (Exception e)
							{
								if (e.Message != null) errors = e.Message;
							}
						}
                    }                  
                }
			}
			catch (Exception e)
			{
				if (e.Message != null) errors = e.Message;
			}
			return errors;
		}

		/// <summary>
		/// Maps 0 to 3 to message table entries, with 1 and 2 sharing one; other values give "".
		/// </summary>
		public string getCivilite(int num)
		{
			string ret = "";
			switch (num)
			{
			case 0:
				ret = getMessage(1753);
				break;
			case 1:
				ret = getMessage(1754);
				break;
			case 2:
				ret = getMessage(1754);
				break;
			case 3:
				ret = getMessage(1913);
				break;
			}
			return ret;
		}

        /// <summary>
        /// Recursively deletes only thumbs.db, desktop.ini, .DS_Store and .index from dirname and
        /// its subfolders; everything else stays and all errors are ignored.
        /// </summary>
        public void deleteContentDirectoryDesktopIni(string dirname)
        {
            try
            {
                if (!Directory.Exists(dirname))
                {
                    return;
                }

                var files = Directory.GetFiles(dirname);
                foreach (string s in files)
                {
                    bool CopieVrai2 = true;
                    string rfilename = Path.GetFileName(s);
                    if (rfilename.Equals("thumbs.db", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals("desktop.ini", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals(".DS_Store", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if (rfilename.Equals(".index", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CopieVrai2 = false;
                    }
                    if(CopieVrai2==false)
                    {
                        try
                        {
                            File.Delete(s);
                        }
                        catch 
                        {
                        }
                    }
                }
                var dirs2 = Directory.GetDirectories(dirname);
                foreach (string s in dirs2)
                {
                    deleteContentDirectoryDesktopIni(s);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Requests a search by writing the job file
        /// prive\dotNET\doSimpleSearch\jobs\config_&lt;IDMachine&gt;.xml with command 1, folder
        /// TVToolsDir\IDs, the text and the flags, plus VideosDir when bit 1 of var is set. A
        /// previous answer file is deleted first, so DoSimpleSearchRes only picks up a result
        /// written after this request. The IDMachine parameter hides the field of the same name.
        /// </summary>
        public void DoSimpleSearch(int IDMachine, string text,int var)
        {
            AjouteDebug("DoSimpleSearch");
            try
            {
                string filename = TVToolsLocalDirectory + "\\prive\\dotNET\\doSimpleSearch\\jobs\\config_"+IDMachine+".xml";
                string fileanswer = TVToolsLocalDirectory + "\\prive\\dotNET\\doSimpleSearch\\jobs\\answer_" + IDMachine + ".xml";
                if(isFileExist(fileanswer)==true)
                {
                    File.Delete(fileanswer);
                }
                GeneralParams gp = new GeneralParams();
                gp.com = 1;
                gp.command1 = TVToolsDir+"\\IDs";
                gp.command2 = text;
                gp.var1 = var;
                if ((var & 1) == 1) gp.command3 = VideosDir;
                AjouteDebug("DoSimpleSearch search in:" + gp.command1 + " for:" + text);
                creeTousDirectory(filename);
                gp.write(filename);
            }
            catch (Exception e)
            {
                if(e.Message!=null) AjouteDebug(e.Message);
            }
            AjouteDebug("DosimpleSearch fin");
        }

        /// <summary>
        /// Polls for the answer to DoSimpleSearch: returns its integer list, or null when no answer
        /// exists yet or it holds no list. The answer file is deleted after reading, so the next
        /// poll waits for a new one.
        /// </summary>
        public List<int> DoSimpleSearchRes(int IDMachine)
        {
            List<int> li = null;
            try
            {
                string fileanswer = TVToolsLocalDirectory + "\\prive\\dotNET\\doSimpleSearch\\jobs\\answer_" + IDMachine + ".xml";
                if(isFileExist(fileanswer)==true)
                {
                    AjouteDebug("DoSimpleSearch suite");
                    GeneralParams gp = new GeneralParams();
                    gp = gp.load(fileanswer);
                    if (gp != null)
                    {
                        AjouteDebug("DoSimpleSearch suite loaded");
                        if (gp.listi != null)
                        {
                            AjouteDebug("DoSimpleSearch:" + gp.listi.Count);
                            li = gp.listi;
                        }
                    }
                    // The answer is deleted even when it could not be loaded, and a failed
                    // deletion is ignored.
                    try
                    {
                        File.Delete(fileanswer);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                if(e.Message!=null) AjouteDebug(e.Message);
            }
            return li;
        }

        /// <summary>
        /// Builds a dictionary by compteur of the media items a user may open: with no user every
        /// item is kept, otherwise a closed item (_forbidOpen) is kept only when the user appears
        /// in its rights. Unlike regardeSiChampVisible there is no flag check. A duplicate compteur
        /// makes Add throw; the error is logged and the items added so far are returned.
        /// </summary>
        public Dictionary<int,MediaItems> getMediaItems(List<MediaItems> l,TVTUser myTVTUser)
        {
            Dictionary<int,MediaItems> mil = new Dictionary<int,MediaItems>();
            try
            {
                if(l!=null)
                {
                    int count = l.Count;
                    for (int i = 0; i < count; i++)
                    {
                        MediaItems mi = l[i];
                        // putArgument runs on every item in l, visible or not.
                        mi.putArgument();
                        bool visible = true;
                        if (myTVTUser != null)
                        {
                            if (mi._forbidOpen)
                            {
                                visible = false;
                                if (mi._slRightL != null && mi._slRightL.Count > 0)
                                {
                                    for (int j = 0; j < mi._slRightL.Count; j++)
                                    {
                                        SElementRights ri = mi._slRightL[j];
                                        if (ri._userID == myTVTUser.Compteur)
                                        {
                                            visible = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (visible)
                        {
                            mil.Add(mi.compteur, mi);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if(e.Message!=null) AjouteDebug("getMediaItems error: " + e.Message);
            }
            return mil;
        }

        /// <summary>
        /// Moves a file after creating the destination's folders. A missing source counts as
        /// success; an existing destination or any error returns false without moving.
        /// </summary>
        public bool moveMediaItems(string source, string dest)
        {
            try
            {
                if (File.Exists(source) == false) return true;
                creeTousDirectory(dest);
                if(File.Exists(dest)==true)
                {
                    AjouteDebug("cannot move " + source + " to "+dest+" because dest exist!");
                    return false;
                }
                File.Move(source, dest);
            }
            catch (Exception e)
            {
                if(e.Message!=null) AjouteDebug("moveMediaItems from "+source+" to "+dest+" error: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves a folder. Passing dest + ".jpg" to creeTousDirectory creates the folders above
        /// dest but not dest itself, which Directory.Move needs to be absent: "C:\a\b\c" creates
        /// "C:\a" and "C:\a\b". A missing source counts as success and an existing dest returns
        /// false.
        /// </summary>
        public bool moveDirectoryMediaItems(string source, string dest)
        {
            try
            {
                if (Directory.Exists(source) == false) return true;
                if (Directory.Exists(dest) == true)
                {
                    AjouteDebug("cannot move directory " + source + " to " + dest + " because dest exist!");
                    return false;
                }
				string destjpeg = dest + ".jpg";
				creeTousDirectory(destjpeg);
				Directory.Move(source, dest);
            }
            catch (Exception e)
            {
                if (e.Message != null) AjouteDebug("moveDirectoryMediaItems from " + source + " to " + dest + " error: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes a file and ignores every error, including a missing file.
        /// </summary>
        public void deleteFile(string s)
        {
            try
            {
                File.Delete(s);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Renames or moves a file, returning false instead of throwing.
        /// </summary>
        public bool renameFile(string s,string ns)
        {
            bool res = false;
            try
            {
 	            File.Move(s,ns);
				res = true;
            }
            catch(Exception)
            {
            }
			return res;
        }

		/// <summary>
		/// Copies without overwriting: an existing target makes File.Copy fail and the method
		/// return false.
		/// </summary>
		public bool copyFile(string s, string ns)
		{
			bool res = false;
			try
			{
				File.Copy(s, ns);
				res = true;
			}
			catch (Exception)
			{
			}
			return res;
		}

		public void deleteDesktopIni(string s,int id)
        {
            deleteContentDirectoryDesktopIni(s);
        }

        /// <summary>
        /// Deletes a media file and its companion files in the temp folder beside it, named from
        /// its name and extension: for "D:\m\clip.mov" these are clip_mov.jpg, clip_mov_orig.jpg,
        /// clip_mov.wmv, clip_mov.mp4, clip_mov.txt, clip.txt, clip_pdfprop.txt,
        /// clip_mov_encrypted.txt, clip_md5.txt and clip_original.mov under "D:\m\temp". Every
        /// deletion ignores errors.
        /// </summary>
        public void deleteVideoFile(string s, int id)
        {
            try
            {
				AjouteDebug("deleteVideoFile: " + s);

				deleteFile(s);
				string pathfile = Path.GetDirectoryName(s);
                string nomfic = Path.GetFileNameWithoutExtension(s);
                string ext = Path.GetExtension(s);
                ext = ext.TrimStart(new Char[] { '.' });
                string thumbnail = pathfile + "\\temp\\"  + nomfic + "_" + ext + ".jpg";
                string attachedFile = pathfile + "\\IDs\\" + id;

                string originalthumbnail = pathfile + "\\temp\\" + nomfic + "_" + ext + "_orig.jpg";
                string sambloit1 = pathfile + "\\temp\\" + nomfic + "_" + ext + ".wmv";
                string sambloit2 = pathfile + "\\temp\\" + nomfic + "_" + ext + ".mp4";
                string samsize = pathfile + "\\temp\\" + nomfic + "_" + ext + ".txt";
				string pdffontemb = pathfile + "\\temp\\" + nomfic + "_md5.txt";
				string samsize2 = pathfile + "\\temp\\" + nomfic + ".txt";
                string pdfProp = pathfile + "\\temp\\" + nomfic + "_pdfprop.txt";
                string crEncrypted = pathfile + "\\temp\\" + nomfic + "_" + ext + "_encrypted.txt";
				string original = pathfile + "\\temp\\" + nomfic + "_original." + ext;

				deleteFile(thumbnail);
                deleteFile(originalthumbnail);
                deleteFile(sambloit1);
                deleteFile(sambloit2);
                deleteFile(samsize);
				deleteFile(samsize2);
                deleteFile(pdfProp);
                deleteFile(crEncrypted);
				deleteFile(pdffontemb);
				deleteFile(original);							

				AjouteDebug("fin de deleteVideoFile");
			}
			catch
            {
            }
        }

        /// <summary>
        /// Adds one item carrying gp.var2 to racine\IPTVMessages\IDs\File_&lt;numID&gt;.xml,
        /// starting a new list when the file is missing or cannot be loaded, then writes the list
        /// back. Errors are logged.
        /// </summary>
        public void gereIPTVMessageListItem(string racine, int numID, GeneralParams gp)
        {
            try
            {
                string fileName = racine + "\\IPTVMessages\\IDs\\File_" + numID + ".xml";
                IPTVML iptvml = new IPTVML();
                if (File.Exists(fileName))
                {
                    iptvml = iptvml.load(fileName);
                    if(iptvml==null) iptvml = new IPTVML();

                }
                IPTVMLItem mi = new IPTVMLItem();
                mi.num = gp.var2;
                iptvml.Items.Add(mi);
                creeTousDirectory(fileName);
                iptvml.write(fileName);
            }
            catch(Exception e)
            {
                if(e.Message!=null) AjouteDebug("gereIPTVMessageListItem error:" + e.Message);
            }
        }

        /// <summary>
        /// Replaces every line break with "¤", so "a\r\nb\nc" becomes "a¤b¤c"; null or empty input
        /// gives "".
        /// </summary>
        public string transformeCRLF(string source)
        {
            string res = "";
            try
            {
                if (source != null && source != "")
                {
                    res = source;
                    // "\r\n" is replaced first so a Windows line break yields one "¤", not two.
                    res = res.Replace("\r\n", "¤");
                    res = res.Replace("\r", "¤");
                    res = res.Replace("\n", "¤");
                }
            }
            catch(Exception e)
            {
                if(e.Message!=null) AjouteDebug("transformeCRLF exception error:" + e.Message);
            }
            return res;
        }

        /// <summary>
        /// Runs gereIPTVMessageListItem for every number in gp.listi, each appending gp.var2 to
        /// that number's list file.
        /// </summary>
        public void gereIPTVMessageList(string racine,GeneralParams gp)
        {
            if (gp == null) return;
            if(gp.listi==null || gp.listi.Count==0) return;
            for(int j=0;j<gp.listi.Count;j++)
            {
                gereIPTVMessageListItem(racine, gp.listi[j], gp);
            }
        }

        /// <summary>
        /// Renames s within its own folder to newS, which must be a bare name, and renames the
        /// companion temp files (the set used by deleteVideoFile without the _original copy) to
        /// match. Companion names keep the extension of s. Returns -1 when the target exists or the
        /// main rename fails, otherwise 0; companion renames are best effort.
        /// </summary>
        public int renameVideoFile(string s,string newS)
        {
            int res = 0;
            try
            {
                string pathfile = System.IO.Path.GetDirectoryName(s);
                string allname = String.Format("{0}\\{1}",pathfile, newS);
                string nomficori = System.IO.Path.GetFileNameWithoutExtension(s);
                string nomfic = System.IO.Path.GetFileNameWithoutExtension(allname);
                if (File.Exists(allname)) return -1;
                string ext = Path.GetExtension(s);
                ext = ext.TrimStart(new Char[] { '.' });
                string thumbnailori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".jpg";
                string thumbnail = pathfile + "\\temp\\" + nomfic + "_" + ext + ".jpg";

                string originalthumbnailori = pathfile + "\\temp\\" + nomficori + "_" + ext + "_orig.jpg";
                string originalthumbnail = pathfile + "\\temp\\" + nomfic + "_" + ext + "_orig.jpg";
                string sambloit1ori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".wmv";
                string sambloit1 = pathfile + "\\temp\\" + nomfic + "_" + ext + ".wmv";
                string sambloit2ori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".mp4";
                string sambloit2 = pathfile + "\\temp\\" + nomfic + "_" + ext + ".mp4";
                string samsizeori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".txt";
                string samsize = pathfile + "\\temp\\" + nomfic + "_" + ext + ".txt";
                string samsize2ori = pathfile + "\\temp\\" + nomficori + ".txt";
                string samsize2 = pathfile + "\\temp\\" + nomfic + ".txt";
                string pdfPropori = pathfile + "\\temp\\" + nomficori + "_pdfprop.txt";
                string pdfProp = pathfile + "\\temp\\" + nomfic + "_pdfprop.txt";
                string crEncryptedori = pathfile + "\\temp\\" + nomficori + "_" + ext + "_encrypted.txt";
                string crEncrypted = pathfile + "\\temp\\" + nomfic + "_" + ext + "_encrypted.txt";
                string pdffontembori = pathfile + "\\temp\\" + nomficori + "_md5.txt";
				string pdffontemb = pathfile + "\\temp\\" + nomfic + "_md5.txt";

				// The main file is renamed first; when that fails no companion is touched.
				if (!renameFile(s,allname)) return -1;

				renameFile(thumbnailori, thumbnail);
                renameFile(originalthumbnailori, originalthumbnail);
                renameFile(sambloit1ori, sambloit1);
                renameFile(sambloit2ori, sambloit2);
                renameFile(samsizeori, samsize);
                renameFile(samsize2ori, samsize2);
                renameFile(pdfPropori, pdfProp);
                renameFile(crEncryptedori, crEncrypted);
				renameFile(pdffontembori, pdffontemb);
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Copies s to the full path news, and its temp companions into the temp folder beside
        /// news, creating folders as needed; returns -1 when news exists or the main copy fails,
        /// otherwise 0. Sources in a "\designs\" folder also bring their _vign folder and their
        /// sibling .xml file, overwriting existing copies.
        /// </summary>
        public int copyVideoFile(string s, string news)
        {
            int res = 0;
            try
            {
                string pathfile = System.IO.Path.GetDirectoryName(s);
				string pathfilenew = System.IO.Path.GetDirectoryName(news);
				string nomficori = System.IO.Path.GetFileNameWithoutExtension(s);
                string nomfic = System.IO.Path.GetFileNameWithoutExtension(news);
                if (File.Exists(news)) return -1;
                string ext = Path.GetExtension(s);
                ext = ext.TrimStart(new Char[] { '.' });
				string thumbnailori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".jpg";
				string thumbnail = pathfilenew + "\\temp\\" + nomfic + "_" + ext + ".jpg";

				string originalthumbnailori = pathfile + "\\temp\\" + nomficori + "_" + ext + "_orig.jpg";
				string originalthumbnail = pathfilenew + "\\temp\\" + nomfic + "_" + ext + "_orig.jpg";
				string sambloit1ori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".wmv";
				string sambloit1 = pathfilenew + "\\temp\\" + nomfic + "_" + ext + ".wmv";
				string sambloit2ori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".mp4";
				string sambloit2 = pathfilenew + "\\temp\\" + nomfic + "_" + ext + ".mp4";
				string samsizeori = pathfile + "\\temp\\" + nomficori + "_" + ext + ".txt";
				string samsize = pathfilenew + "\\temp\\" + nomfic + "_" + ext + ".txt";
				string samsize2ori = pathfile + "\\temp\\" + nomficori + ".txt";
				string samsize2 = pathfilenew + "\\temp\\" + nomfic + ".txt";
				string pdfPropori = pathfile + "\\temp\\" + nomficori + "_pdfprop.txt";
				string pdfProp = pathfilenew + "\\temp\\" + nomfic + "_pdfprop.txt";
				string crEncryptedori = pathfile + "\\temp\\" + nomficori + "_" + ext + "_encrypted.txt";
				string crEncrypted = pathfilenew + "\\temp\\" + nomfic + "_" + ext + "_encrypted.txt";
				string pdffontembori = pathfile + "\\temp\\" + nomficori + "_md5.txt";
				string pdffontemb = pathfilenew + "\\temp\\" + nomfic + "_md5.txt";

				creeTousDirectory(news);
				if (!copyFile(s, news)) return -1;

				// One folder creation suffices because every companion target lies in the same
				// temp folder.
				creeTousDirectory(thumbnail);
				copyFile(thumbnailori, thumbnail);
				copyFile(originalthumbnailori, originalthumbnail);
				copyFile(sambloit1ori, sambloit1);
				copyFile(sambloit2ori, sambloit2);
				copyFile(samsizeori, samsize);
				copyFile(samsize2ori, samsize2);
				copyFile(pdfPropori, pdfProp);
				copyFile(crEncryptedori, crEncrypted);
				copyFile(pdffontembori, pdffontemb);

				AjouteDebug("copyVideoFile source=" + s + " dest=" + news);
				// The test is case-sensitive and needs "designs" as a whole folder segment of s.
				if (s.Contains("\\designs\\") == true)
				{
					string sourced = System.IO.Path.GetDirectoryName(s) + "\\temp\\" + System.IO.Path.GetFileNameWithoutExtension(s) + "_vign";
					string destd = System.IO.Path.GetDirectoryName(news) + "\\temp\\" + System.IO.Path.GetFileNameWithoutExtension(news) + "_vign";
					AjouteDebug("copyVideoFile source1=" + sourced + " dest1=" + destd);
					TVTCreateDirectory(destd);
					// Only 1.png to 9.png are looked for; missing ones are skipped and copy errors
					// ignored.
					for (int i = 1; i < 10; i++)
					{
						string sourcef = sourced + "\\" + i + ".png";
						if (File.Exists(sourcef) == true)
						{
							string destf = destd + "\\" + i + ".png";
							try
							{
								System.IO.File.Copy(sourcef, destf, true);
							}
							catch
							{

							}
						}
					}
					
					string sourcefl = sourced + "\\fontsList.txt";
					if (File.Exists(sourcefl) == true)
					{
						string destfl = destd + "\\fontsList.txt";
						try
						{
							System.IO.File.Copy(sourcefl, destfl, true);
						}
						catch
						{

						}
					}

					sourced = System.IO.Path.GetDirectoryName(s) + "\\" + System.IO.Path.GetFileNameWithoutExtension(s) + ".xml" ;
					destd = System.IO.Path.GetDirectoryName(news) + "\\" + System.IO.Path.GetFileNameWithoutExtension(news) + ".xml";
					AjouteDebug("copyVideoFile source2=" + sourced + " dest2=" + destd);
					if(File.Exists(sourced)==true)
					{
						try
						{
							System.IO.File.Copy(sourced, destd, true);
						}
						catch
						{

						}

					}
				}
			}
			catch
			{
			}
            return res;
        }

        /// <summary>
        /// Reads an XMLTV-style file and returns one channel per "channel" element that has an id
        /// attribute and at least one display-name, holding all its display names. XmlResolver is
        /// null, so external resources such as DTDs are not fetched while loading. A load or parse
        /// error is logged and the channels read so far are returned.
        /// </summary>
        public List<XMLTVChannel> loadXMLTV(string name)
        {

            List<XMLTVChannel> lch = new List<XMLTVChannel>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(name);
                XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName("channel");
                foreach (XmlNode xnn in nodes)
                {
                    string rid = "";
                    if (xnn.Attributes.Count > 0)
                    {
                        for (int i = 0; i < xnn.Attributes.Count; i++)
                        {
                            String s1 = xnn.Attributes[i].InnerText;
                            switch (xnn.Attributes[i].Name)
                            {
                                case "id":
                                    rid = xnn.Attributes[i].InnerText;
                                    break;
                            }
                        }
                        if (rid != "")
                        {
                            XMLTVChannel rt = new XMLTVChannel();
                            rt.sid = rid;
                            foreach (XmlNode xn1 in xnn)
                            {
                                switch (xn1.Name)
                                {
                                    case "display-name":
                                        string temp = xn1.InnerText;
                                        rt.channels.Add(temp);
                                        // The channel joins the result when its first display name
                                        // is seen, so channels without one are left out.
                                        if (rt.channels.Count == 1) lch.Add(rt);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                AjouteDebug(e.Message.ToString());
            }
            return lch;
        }

        /// <summary>
        /// Returns the whole days between dtStart and dtEnd, fractions dropped; when rsp.week is
        /// false, Saturdays and Sundays in that span are subtracted, so 7 days starting on a Monday
        /// give 5. Despite the variable name the unit is days.
        /// </summary>
        public int getRoomStatsNbreJours(roomStatsDemand rsd)
        {
            int totalMinutes = 0;
            try
            {
                roomStatsParam rsp = rsd.rsp;
                totalMinutes = (int)rsd.dtEnd.Subtract(rsd.dtStart).TotalDays ;
                if (rsp.week == false)
                {
                    DateTime dt = rsd.dtStart;
                    int nbJours = totalMinutes;
                    for(int i=0;i<nbJours;i++)
                    {
                        // DayOfWeek casts Sunday to 0 and Saturday to 6.
                        int jour = (int)dt.DayOfWeek;
                        if(jour==0 || jour==6)
                        {
                            totalMinutes -= 1;
                        }
                        dt = dt.AddDays(1);
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("getRoomStatsNbreJours Exception: " + e.Message);
            }
            return totalMinutes;
        }

        /// <summary>
        /// Multiplies that day count by the daily span rsp.hfin - rsp.hdeb; 5 days with hdeb 480
        /// and hfin 1080 give 3000.
        /// </summary>
        public int getRoomStatsTotalMinutes(roomStatsDemand rsd)
        {
            int totalMinutes = getRoomStatsNbreJours(rsd);
            try
            {
                roomStatsParam rsp = rsd.rsp;
                totalMinutes *= (rsp.hfin - rsp.hdeb);
            }
            catch (Exception e)
            {
                AjouteDebug("getRoomStatsTotalMinutes Exception: " + e.Message);
            }
            return totalMinutes;
        }

        /// <summary>
        /// Spreads room bookings over hour slots of the daily window rsp.hdeb..rsp.hfin, given in
        /// minutes, with nj = (hfin - hdeb) / 60 + 1 slots, so 480..1080 gives 11. Each booking is
        /// clipped to the window, added to tot1, to its weekday total in tabj and slot by slot to
        /// tab, with one detail record per slot. If the slot sum differs from tot1 an error is
        /// appended, otherwise totalMinutes is set.
        /// </summary>
        public roomStatsResult makeRoomStats(roomStatsDemand rsd)
        {
            roomStatsResult rs = new roomStatsResult();
            try
            {
                roomStatsParam rsp = rsd.rsp;
                int tot1 = 0;
                int tot2 = 0;
                int nj = (rsp.hfin - rsp.hdeb) / 60 + 1;
                // A reversed window can make nj negative; it is raised to 1.
                if (nj < 0) nj = 1;
                rs.tranches = nj;
                if (rsd.rsl != null && rsd.rsl.Count > 0)
                {
                    rs.tab = new int[nj];
                    if (rsp.week == false)
                    {
                        rs.tabj = new int[5];
                    }
                    else
                    {
                        rs.tabj = new int[7];
                    }
                    for (int i = 0; i < rsd.rsl.Count; i++)
                    {
                        bool appointementOK = true;
                        if (rsp.week == false)
                        {
                            // Bookings with jour 0 or 6 are ignored when week is false, matching
                            // the Sundays and Saturdays that getRoomStatsNbreJours drops.
                            if (rsd.rsl[i].jour == 0 || rsd.rsl[i].jour == 6) appointementOK = false;
                        }

                        if (appointementOK)
                        {

                            int hd = rsd.rsl[i].hdeb;
                            // The start is clipped up to the window start; a booking starting at
                            // or after hfin adds nothing.
                            if (hd < rsp.hdeb) hd = rsp.hdeb;
                            if (hd < rsp.hfin)
                            {
                                int hf = rsd.rsl[i].hfin;
                                // A booking ending at or before hdeb adds nothing; otherwise its
                                // end is clipped down to hfin.
                                if (hf > rsp.hdeb)
                                {
                                    if (hf > rsp.hfin) hf = rsp.hfin;
                                    tot1 += (hf - hd);
                                    // tr is the zero-based hour slot of the clipped start: in a
                                    // window from 480, a start of 510 falls in slot 0 and 545 in
                                    // slot 1.
                                    int tr = (hd - rsp.hdeb) / 60;
                                    int op = (hf - hd);
                                    if (rsp.week == false)
                                    {
                                        // When week is false tabj has five entries, so jour 1 to 5
                                        // map to 0 to 4; with week true all seven use jour
                                        // directly.
                                        rs.tabj[rsd.rsl[i].jour - 1] += op;
                                    }
                                    else
                                    {
                                        rs.tabj[rsd.rsl[i].jour] += op;
                                    }

                                    // bv is the minutes left in the starting slot. Booking
                                    // 510..650 in window 480..1080: tr 0 and bv 30, so slot 0 gets
                                    // 30 leaving op 110; the loop puts 60 in slot 1 leaving 50;
                                    // the tail puts 50 in slot 2, total 140. A booking starting on
                                    // a slot boundary gives bv 60 and goes straight to whole
                                    // slots.
                                    int bv = 60 - (hd - (rsp.hdeb + tr * 60));
                                    if (bv > 0 && bv < 60 && bv <= op)
                                    {
                                        detailRoomStat dd = new detailRoomStat();
                                        dd.id = rsd.idRoom;
                                        dd.dt = rsd.rsl[i].startDate;
                                        dd.Value = bv;
                                        dd.tranche = tr;
                                        rs.drs.Add(dd);
                                        rs.tab[tr++] += bv;
                                        op -= bv;
                                    }
                                    // op > 60 leaves an exact 60 for the tail step, which then
                                    // fills one whole slot; tr < nj stops at the last slot.
                                    while (op > 60 && tr < nj)
                                    {
                                        detailRoomStat dd = new detailRoomStat();
                                        dd.id = rsd.idRoom;
                                        dd.dt = rsd.rsl[i].startDate;
                                        dd.Value = 60;
                                        dd.tranche = tr;
                                        rs.drs.Add(dd);
                                        rs.tab[tr++] += 60;
                                        op -= 60;
                                    }
                                        

                                    if (op >= 0 && tr < nj)
                                    {
                                        detailRoomStat dd = new detailRoomStat();
                                        dd.id = rsd.idRoom;
                                        dd.dt = rsd.rsl[i].startDate;
                                        dd.Value = op;
                                        dd.tranche = tr;
                                        rs.drs.Add(dd);
                                        rs.tab[tr] += op;
                                    }
                                }
                            }
                            tot2 = 0;
                        }
                    }
                    tot2 = 0;
                    for (int i = 0; i < nj; i++)
                    {
                        tot2 += rs.tab[i];
                    }
                    // The slot sum must equal the clipped total; a mismatch fills rs.error and
                    // leaves totalMinutes unset.
                    if (tot1 != tot2)
                    {
                        rs.error += "!!! testeStats somme des totaux différents! " + tot1 + " " + tot2 + "\r\n";
                    }
                    else
                    {
                        rs.totalMinutes = tot1;

                    }
                }
            }
            catch (Exception e)
            {
                rs.error += "testeStats Exception: " + e.Message + "\r\n";
            }
            return rs;
        }


    }
}
