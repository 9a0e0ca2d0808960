/*
 * Initialises a process-wide singletonForTVT once: it unlocks Chilkat, loads and decrypts the
 * options XML and connects the database. Every instance then shares its TVT, options and log
 * writer. Secrets stay encrypted field by field in memory and are decrypted with decryptString
 * each time they are used, for example when a TVToolsEveryWhereDatabase is built. Library sync
 * runs from updateMediaItemLibraries through construitMILS, which builds a path-keyed map and
 * resets the static head ids and mediasNumber, then recursive updateElements,
 * chercheMediaItemsTraiteFile and updateThumbnail, and finally testeSiDoitVirerMediaItems.
 * Duration and thumbnail sidecars in each folder's temp subfolder are kept valid by copying the
 * source file's LastWriteTime onto them.
 */
using System;
using System.Collections.Generic;
using QuaviZo.sources;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Globalization;
using DevExpress.Pdf;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;

namespace QuaviZo.Helper {
    /// <summary>
    /// Each instance copies TVT and TVToolsDir from the shared singleton in its constructor. error
    /// and EVWCompanyID belong to one instance. The head ids, Mode, doitVirer, mediasNumber and
    /// TVTSchedulerName are static, so they are shared by every instance of the class.
    /// </summary>
    public class helper {
        /// <summary>
        /// Used in two units: as the Chilkat KeyLength in bits for the AES helpers, and as keysize
        /// / 8 = 32 bytes of derived key material in Encrypt and Decrypt.
        /// </summary>
        private const int keysize = 256;
        /// <summary>
        /// Holds the last message from gereDecryptTVTOptions, encryptString, decryptString or
        /// DeserializeObject. Nothing clears it on success, so an older message can remain after a
        /// later call works. The constructor appends it to errors when the options file fails to
        /// load.
        /// </summary>
        public string error = "";
        public string localDir = "";
        public string TVToolsDir = "";
        /// <summary>
        /// Keeps the directory passed to the constructor even after TVToolsDir is replaced by the
        /// connected database's tvtoolsLocalDir. The options file, the TVTScheduler database file
        /// and the language file are resolved from here.
        /// </summary>
        public string TVToolsOptionsDir = "";
        /// <summary>
        /// The connected masterTVTClass. The constructor copies the singleton's instance, and
        /// connectToDatabases assigns this field as soon as it builds a new one, before the
        /// connection is known to work. Most library, file and database methods below dereference
        /// it without a null check.
        /// </summary>
        public masterTVTClass TVT = null;
        /// <summary>
        /// Company id returned by ConnectSQL in connectToEveryWhere. It is reset to 0 at the start
        /// of each attempt and stays 0 when the login reports an error.
        /// </summary>
        private int EVWCompanyID = 0;
        /// <summary>
        /// Shared holder of the options, TVT, directories, init flag and log writer, taken from
        /// singletonForTVT.Instance in the constructor.
        /// </summary>
        public singletonForTVT mySingletonForTVT = null;
        /// <summary>
        /// Static, so the name decoded by extraitMatru during connectToDatabases is visible to
        /// every instance. It is reset to empty before each decode and holds a status text such as
        /// "Bad Hash" when decoding fails.
        /// </summary>
        public static string TVTSchedulerName = "";
        /// <summary>
        /// Full path of the text log; an empty value makes AjouteDebug do nothing.
        /// </summary>
        public string debugFilename = "";

        /// <summary>
        /// Win32 MIME sniffing from urlmon.dll. Only getMimeFromFile calls it, passing a content
        /// buffer with no URL and no proposed type. The result pointer is task-allocated memory
        /// that the caller frees with FreeCoTaskMem.
        /// </summary>
        [DllImport(@"urlmon.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int FindMimeFromData(
            IntPtr pBC,
            [MarshalAs(UnmanagedType.LPWStr)] string pwzUrl,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 3)] byte[] pBuffer,
            int cbSize,
            [MarshalAs(UnmanagedType.LPWStr)] string pwzMimeProposed,
            int dwMimeFlags,
            out IntPtr ppwzMimeOut,
            int dwReserved
        );

        /// <summary>
        /// Points this instance at its directories, runs the one-time shared initialisation if no
        /// instance has finished it yet, and reports through the ref arguments. success ends true
        /// only when the singleton holds a connected TVT. errors is set only on a failure path and
        /// otherwise keeps what the caller passed. When the Chilkat unlock fails, the constructor
        /// returns before marking init, so the next construction tries again.
        /// </summary>
        public helper(string myDir, string TVToolsDir1, string logname, ref string errors, ref Boolean success) {
            localDir = myDir;
            TVToolsDir = TVToolsDir1;
            TVToolsOptionsDir = TVToolsDir1;
            // Example: myDir "C:\app" with logname "scan" gives "C:\app\scan.txt". The writer
            // lives in the singleton, so instances with different log names still write through
            // the same object.
            debugFilename = myDir + @"\" + logname + ".txt";
            // The field initialiser leaves this null, so every new instance fetches the shared
            // singleton here.
            if (mySingletonForTVT == null) {
                mySingletonForTVT = singletonForTVT.Instance;
            }
            // Double-checked locking. The unlocked test avoids taking _syncLock once
            // initialisation is done. The second test, under the lock, stops two threads from both
            // loading options and connecting.
            if (!mySingletonForTVT.init) {
                lock (singletonForTVT._syncLock) {
                    if (!mySingletonForTVT.init) {
                        // Logging works before init because AjouteDebug needs only the singleton's
                        // log and debugFilename; any failure inside it is swallowed.
                        AjouteDebug("");
                        AjouteDebug("init singletonForTVT");
                        Chilkat.Global g = new Chilkat.Global();
                        // The bundle unlock must succeed before gereDecryptTVTOptions makes its
                        // Chilkat RSA calls. On failure success is already false from
                        // UnlockBundle, and init stays false.
                        success = g.UnlockBundle("<CHILKAT_UNLOCK_CODE>");
                        if (!success) {
                            errors = "chilkat error=" + g.LastErrorText;
                            AjouteDebug(errors);
                            return;
                        }
                        mySingletonForTVT.myTVTOptions = new TVTOptions();
                        // The options file is looked up under the constructor's directory, in
                        // prive\TVTSchedulerOptions.xml.
                        string filename = TVToolsOptionsDir + @"\prive\TVTSchedulerOptions.xml";
                        // DeserializeObject returns null on any read or parse failure and leaves
                        // the reason in error, which the else branch below copies into errors. The
                        // fresh TVTOptions passed in only supplies the type.
                        mySingletonForTVT.myTVTOptions = (TVTOptions)DeserializeObject(filename, mySingletonForTVT.myTVTOptions);
                        if (mySingletonForTVT.myTVTOptions != null) {
                            // Moves the secrets from the RSA-encrypted blob into individual
                            // fields, each encrypted again, so those fields are read through
                            // decryptString wherever they are used.
                            mySingletonForTVT.myTVTOptions = gereDecryptTVTOptions(mySingletonForTVT.myTVTOptions);
                        }
                        if (mySingletonForTVT.myTVTOptions != null) {
                            int tbase = mySingletonForTVT.myTVTOptions.typeBase;
                            // Only typeBase 2 connects here. Any other value leaves the
                            // singleton's TVT null, so the constructor ends with success false
                            // even though init is set.
                            switch (tbase) {
                                case 2:
                                    mySingletonForTVT.TVT = connectToDatabases();
                                    if (mySingletonForTVT.TVT != null) {
                                        // Called once per process, right after the first
                                        // successful connection.
                                        mySingletonForTVT.TVT.tvtEVW.updateDatabaseDefinition();
                                        mySingletonForTVT.VideosDir = mySingletonForTVT.TVT.VideosDir;
                                        mySingletonForTVT.TVToolsDir = mySingletonForTVT.TVT.TVToolsDir;
                                        success = true;
                                    } else {
                                        errors = "cannot intialize TVT!";
                                    }
                                    break;
                            }
                            // modeServer is forced to 0 in the in-memory options only; nothing
                            // writes the XML file back here.
                            if (mySingletonForTVT.myTVTOptions.modeServer != 0) {
                                mySingletonForTVT.myTVTOptions.modeServer = 0;
                            }
                            // bufSX[10] of the connected TVT supplies a URL. With no TVT the empty
                            // string has no '/', so serverURL keeps its loaded value. Example:
                            // "a/b/page.aspx" becomes "a/b/nvs/TVToolsWebservice.asmx".
                            string url = mySingletonForTVT.TVT != null ? mySingletonForTVT.TVT.tvt.tvto.bufSX[10] : "";
                            int end = url.LastIndexOf('/');
                            if (end != -1) {
                                url = url.Substring(0, end) + "/nvs/TVToolsWebservice.asmx";
                                AjouteDebug("set connection url to " + url);
                                if (url != mySingletonForTVT.myTVTOptions.serverURL) {
                                    mySingletonForTVT.myTVTOptions.serverURL = url;
                                }
                            }
                        } else {
                            errors = "cannot load TVTSchedulerOptions.xml. " + error;
                            AjouteDebug(errors);
                        }
                        // init is set even when the options failed to load or the connection
                        // failed. Later instances do not retry those steps; they just end with
                        // success false.
                        mySingletonForTVT.init = true;
                    }
                }
            }
            if (mySingletonForTVT == null) {
                AjouteDebug("init helper!!!!!");
            } else {
                // Every instance, including the one that ran the initialisation, takes the shared
                // TVT and TVToolsDir here. success is recomputed from the singleton and replaces
                // the value set inside the init block.
                if (mySingletonForTVT.TVT != null) {
                    TVT = mySingletonForTVT.TVT;
                    TVToolsDir = mySingletonForTVT.TVToolsDir;
                    success = true;
                } else {
                    success = false;
                }
            }
        }

        /// <summary>
        /// numByte is used as a zero-based bit index. Example: val 5 (binary 101) with numByte 2
        /// tests mask 4 and returns true; with numByte 1 it tests mask 2 and returns false.
        /// </summary>
        public bool getBitFromValue(int val, int numByte) {
            int a = 1 << numByte;
            if ((val & a) != 0) return true;
            return false;
        }

        /// <summary>
        /// Clears the bit first and then sets it if requested, so the result does not depend on the
        /// bit's previous state. Example: val 6 (binary 110) with numByte 1 has mask 2 present, so
        /// val becomes 4; bit true adds 2 back to give 6, bit false returns 4.
        /// </summary>
        public int setValueFromBit(int val, int numByte, bool bit) {
            int a = 1 << numByte;
            if ((val & a) != 0) {
                val -= a;
            }
            if (bit) {
                val += a;
            }
            return val;
        }

        /// <summary>
        /// Asks Chilkat's Prng for an 8-character password. The two boolean locals, the special set
        /// "@#!" and the set held in confused are passed as the library's remaining arguments.
        /// </summary>
        public string generatePassword() {
            Chilkat.Prng prng = new Chilkat.Prng();
            bool useLowerCaseChars = true;
            bool useNumericChars = true;
            string spcChars = "@#!";
            string confused = "iIlLoO0";
            return prng.RandomPassword(8, useLowerCaseChars, useNumericChars, spcChars, confused);
        }

        /// <summary>
        /// Works in place: schedule2 is the same object as schedule, so the caller's instance is
        /// changed and also returned. Unless encrypted is empty or "new", the hex blob is
        /// RSA-decrypted into TVTOptionsSecure XML and its fourteen fields are copied over.
        /// Thirteen of them are then encrypted again one by one with encryptString, and encrypted
        /// becomes "new" so a second call does nothing. An exception is caught; fields already
        /// changed keep their new value and error gets the message.
        /// </summary>
        public TVTOptions gereDecryptTVTOptions(TVTOptions schedule) {
            TVTOptions schedule2 = schedule;
            try {
                if (schedule != null && schedule.encrypted != "" && schedule.encrypted != "new") {
                    // decryptString returns an empty string on failure. Deserialising that throws,
                    // so the catch is reached and the options keep their loaded values.
                    string s = decryptString(schedule.encrypted);
                    TVTOptionsSecure ss = new TVTOptionsSecure();
                    ss = (TVTOptionsSecure)DeserializeObjectString(s, ss);
                    if (ss != null) {
                        schedule2.serverPassword = ss.serverPassword;
                        schedule2.serverCompany = ss.serverCompany;
                        schedule2.EVWserverPassword = ss.EVWserverPassword;
                        schedule2.EVWserverCompany = ss.EVWserverCompany;
                        schedule2.EVWVNCPassword = ss.EVWVNCPassword;
                        schedule2.EVWTeamViewerPassword = ss.EVWTeamViewerPassword;
                        schedule2.EVWChunkPassword = ss.EVWChunkPassword;
                        schedule2.proxyUser = ss.proxyUser;
                        schedule2.proxyPassword = ss.proxyPassword;
                        schedule2.serviceUser = ss.serviceUser;
                        schedule2.servicePassword = ss.servicePassword;
                        schedule2.sqlName = ss.sqlName;
                        schedule2.sqlOptions = ss.sqlOptions;
                        schedule2.sqlPrefix = ss.sqlPrefix;

                        // sqlPrefix is the only copied field not encrypted again, which is why
                        // connectToDatabases and the database helpers use it directly while they
                        // decrypt sqlName, sqlOptions and the server credentials. Empty values
                        // stay empty rather than becoming ciphertext.
                        if (schedule2.serverPassword != "") schedule2.serverPassword = encryptString(schedule2.serverPassword);
                        if (schedule2.serverCompany != "") schedule2.serverCompany = encryptString(schedule2.serverCompany);
                        if (schedule2.EVWserverPassword != "") schedule2.EVWserverPassword = encryptString(schedule2.EVWserverPassword);
                        if (schedule2.EVWserverCompany != "") schedule2.EVWserverCompany = encryptString(schedule2.EVWserverCompany);
                        if (schedule2.EVWVNCPassword != "") schedule2.EVWVNCPassword = encryptString(schedule2.EVWVNCPassword);
                        if (schedule2.EVWTeamViewerPassword != "") schedule2.EVWTeamViewerPassword = encryptString(schedule2.EVWTeamViewerPassword);
                        if (schedule2.EVWChunkPassword != "") schedule2.EVWChunkPassword = encryptString(schedule2.EVWChunkPassword);
                        if (schedule2.proxyUser != "") schedule2.proxyUser = encryptString(schedule2.proxyUser);
                        if (schedule2.proxyPassword != "") schedule2.proxyPassword = encryptString(schedule2.proxyPassword);
                        if (schedule2.serviceUser != "") schedule2.serviceUser = encryptString(schedule2.serviceUser);
                        if (schedule2.servicePassword != "") schedule2.servicePassword = encryptString(schedule2.servicePassword);
                        if (schedule2.sqlName != "") schedule2.sqlName = encryptString(schedule2.sqlName);
                        if (schedule2.sqlOptions != "") schedule2.sqlOptions = encryptString(schedule2.sqlOptions);
                        // The "new" mark stops the blob from being decrypted again, because the
                        // fields now hold per-field ciphertext.
                        schedule2.encrypted = "new";
                    }
                }
            } catch (Exception ex) {
                error = "encryptString error :" + ex.Message.ToString();
            }
            return schedule2;
        }

        /// <summary>
        /// Encrypts a string with the embedded RSA public key and returns hex ciphertext;
        /// decryptString turns it back into text with the matching private key. Null or empty input
        /// gives "". Any exception also gives "" and is recorded in error, so from the return value
        /// alone a failure looks the same as empty input.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        public string encryptString(string source) {
            if (source == null || source == "") return "";
            string res = "";
            try {
                string publicKey = @"<RSAPublicKey><Modulus>7dRc/rNkZnIZYtMc5QnuQGDOsJxLx1K1iryrY9MqRpLG+GTMMnu9MAlsD4Vv+6J5YFCvZNTeN6BRgJOQLom1YWkXHUnIBPjdky4Ho6LyE+6lzh9jAQD3jFOSBu43yHcspIbnUQFpHUpfvG43KLKwIfBNw37HMfI/ExOUO4ukqic=</Modulus><Exponent>AQAB</Exponent></RSAPublicKey>";
                Chilkat.Rsa rsa = new Chilkat.Rsa();
                // The hex encoding and UTF-8 charset must match the settings in decryptString, or
                // the round trip fails.
                rsa.EncodingMode = "hex";
                rsa.Charset = "utf-8";
                bool success = rsa.ImportPublicKey(publicKey);
                bool usePrivateKey = false;
                res = rsa.EncryptStringENC(source, usePrivateKey);
            } catch (Exception ex) {
                error = "encryptString error :" + ex.Message.ToString();
            }
            return res;
        }

        /// <summary>
        /// Encrypts a string, not a path, with AES in CBC mode using the 256-bit key length and the
        /// fixed key and IV set below, and returns hex. It decrypts the result at once and logs a
        /// mismatch, but returns the ciphertext either way. On exception the error is logged and ""
        /// is returned.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        public string encryptFile(string source) {
            if (source == null || source == "") return "";
            string res = "";
            try {
                Chilkat.Crypt2 crypt = new Chilkat.Crypt2();
                crypt.CryptAlgorithm = "aes";
                crypt.CipherMode = "cbc";
                crypt.KeyLength = keysize;
                crypt.PaddingScheme = 0;
                crypt.EncodingMode = "hex";
                // Algorithm, mode, key length, padding, encoding, IV and key must stay identical
                // in decryptFile, because nothing is stored with the ciphertext to recover them.
                string ivHex = "000102030405060708090A0B0C0D0E0F";
                crypt.SetEncodedIV(ivHex, "hex");
                string keyHex = "<AES_KEY_HEX>";
                crypt.SetEncodedKey(keyHex, "hex");

                res = crypt.EncryptStringENC(source);
                AjouteDebug("encryptFile len=" + res.Length);

                // Self-check only: a mismatch is logged, never raised.
                string decryptedStr = crypt.DecryptStringENC(res);
                if (decryptedStr != source) {
                    AjouteDebug("encryptFile decrypt!=source!!!");
                }

            } catch (Exception ex) {
                AjouteDebug("encryptFile error :" + ex.Message.ToString());
            }
            return res;
        }

        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        public string decryptFile(string source) {
            if (source == null || source == "") return "";
            string res = "";
            try {
                Chilkat.Crypt2 crypt = new Chilkat.Crypt2();
                crypt.CryptAlgorithm = "aes";
                crypt.CipherMode = "cbc";
                crypt.KeyLength = keysize;
                crypt.PaddingScheme = 0;
                crypt.EncodingMode = "hex";
                string ivHex = "000102030405060708090A0B0C0D0E0F";
                crypt.SetEncodedIV(ivHex, "hex");
                string keyHex = "<AES_KEY_HEX>";
                crypt.SetEncodedKey(keyHex, "hex");

                res = crypt.DecryptStringENC(source);

            } catch (Exception ex) {
                AjouteDebug("encryptFile error :" + ex.Message.ToString());
            }
            return res;
        }

        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        public string decryptString(string source) {
            if (source == null || source == "") return "";
            string res = "";
            try {
                string privateKey = @"<RSA_PRIVATE_KEY_XML>";
                Chilkat.Rsa rsa = new Chilkat.Rsa();
                rsa.Charset = "utf-8";
                rsa.EncodingMode = "hex";
                bool success = rsa.ImportPrivateKey(privateKey);
                bool usePrivateKey = true;
                res = rsa.DecryptStringENC(source, usePrivateKey);
            } catch (Exception ex) {
                error = "decryptString error :" + ex.Message.ToString();
            }
            return res;
        }

        /// <summary>
        /// Decodes every byte of the array as UTF-8; a null array throws.
        /// </summary>
        public string UTF8ByteArrayToString(byte[] characters) {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary>
        /// Serialises pObject by its runtime type into indented UTF-8 XML in memory and returns it
        /// as a string. Any exception, including one from a null pObject, is swallowed and gives
        /// "".
        /// </summary>
        public string SerializeObject(object pObject) {
            String XmlizedString = "";
            try {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the MemoryStream created above; the cast just gets it back after
                // the serializer has written.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            } catch (Exception) { }
            return XmlizedString;
        }

        public byte[] StringToUTF8ByteArray(string pXmlString) {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// filename holds XML text here, which is encoded to UTF-8 and deserialised as pObject's
        /// type. The contents of pObject are ignored, so the caller must use the return value.
        /// Unlike DeserializeObject, exceptions propagate, which is why gereDecryptTVTOptions wraps
        /// its call in try.
        /// </summary>
        public object DeserializeObjectString(string filename, object pObject) {
            XmlSerializer xmlSerializer = new XmlSerializer(pObject.GetType());
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(filename));
            return xmlSerializer.Deserialize(memoryStream);
        }

        /// <summary>
        /// Reads the whole file as text, encodes it again as UTF-8 and deserialises it as pObject's
        /// type. It returns a new object, not pObject, or null on any failure such as a missing
        /// file, bad XML or the wrong root element, with the reason stored in error.
        /// </summary>
        public object DeserializeObject(string filename, object pObject) {
            try {
                System.IO.StreamReader streamReader = new System.IO.StreamReader(filename);
                var text = streamReader.ReadToEnd();
                streamReader.Close();
                streamReader.Dispose();
                XmlSerializer xmlSerializer = new XmlSerializer(pObject.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(text));
                return xmlSerializer.Deserialize(memoryStream);
            } catch (Exception ex) {
                error = "DeserializeObject " + ex.Message.ToString();
                return null;
            }
        }

        /// <summary>
        /// FileInfo.Exists is false for directories as well as for missing paths.
        /// </summary>
        private bool isFileExist(string filename) {
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            if (!fi.Exists) return false;
            return true;
        }

        /// <summary>
        /// Writes one line through the shared log writer. It does nothing when debugFilename is
        /// empty and swallows every exception, including the one from a null singleton, so logging
        /// never interrupts the caller.
        /// </summary>
        public void AjouteDebug(string mes) {
            if (debugFilename == "") return;
            try {
                mySingletonForTVT.log.WriteLine(debugFilename, mes);
            } catch {
            }
        }

        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        public masterTVTClass connectToDatabases() {
            if (mySingletonForTVT.myTVTOptions == null) {
                AjouteDebug("connectToDatabases no TVTOptions!");
                return null;
            }
            try {
                // The field is replaced before the connection is tried, so after a failure TVT
                // still refers to this unconnected instance.
                TVT = new masterTVTClass(TVToolsOptionsDir, 0, true);
                // typeBase picks the database kind and file extension: 1 gives typeDB 1 and "sdf",
                // 2 gives typeDB 2 and "mdf", and any other value gives typeDB 0 and "mdb".
                switch (mySingletonForTVT.myTVTOptions.typeBase) {
                    case 1:
                        TVT.typeDB = 1;
                        TVT.extDB = "sdf";
                        break;
                    case 2: // SQLSERVER
                        TVT.typeDB = 2;
                        TVT.extDB = "mdf";
                        break;
                    default:
                        TVT.typeDB = 0;
                        TVT.extDB = "mdb";
                        break;
                }

                string errorT = "";
                int modePlus;

                // For typeBase 2, the decrypted sqlName is passed where the other branch passes a
                // file path, together with the decrypted sqlOptions and the plain sqlPrefix.
                // Otherwise the database file is TVToolsOptionsDir\prive\TVTScheduler.<ext>, for
                // example TVTScheduler.sdf for typeBase 1.
                if (mySingletonForTVT.myTVTOptions.typeBase == 2) {
                    string temp = decryptString(mySingletonForTVT.myTVTOptions.sqlName);
                    TVT.typeDB = 2;
                    TVT.sqlOptions = decryptString(mySingletonForTVT.myTVTOptions.sqlOptions);
                    TVT.sqlPrefix = mySingletonForTVT.myTVTOptions.sqlPrefix;
                    TVT.tvtEVW = new TVToolsLocalDatabase(TVT, temp, "SCAN");

                } else {
                    string path = TVToolsOptionsDir + @"\prive\TVTScheduler." + TVT.extDB;
                    TVT.tvtEVW = new TVToolsLocalDatabase(TVT, path, "SCAN");
                }
                modePlus = 0;
                errorT = "";
                // Connect gets the decrypted server password and company, fills TVT.IDMachine by
                // reference and returns the company id as text; below, "0" is treated as rejected
                // credentials. errorT comes back holding the encrypted text that extraitMatru
                // decodes next.
                string computersInfosComplete = TVT.tvtEVW.Connect(decryptString(mySingletonForTVT.myTVTOptions.serverPassword), decryptString(mySingletonForTVT.myTVTOptions.serverCompany), ref TVT.IDMachine, null, ref errorT, ref modePlus);

                TVTSchedulerName = "";

                String ws = "";
                String mylog = "";
                String dev1 = "";
                String dev2 = "";
                String dev3 = "";
                String le = "";

                // Only TVTSchedulerName is kept from the decoded fields; the other outputs are
                // locals and are dropped when the method returns.
                extraitMatru(errorT, ref TVTSchedulerName, ref dev1, ref dev2, ref dev3, ref ws, ref mylog, ref le);

                // A non-null tvtEVW.error counts as failure and falls through to the final log
                // line and a null return.
                if (TVT.tvtEVW.error != null)
                    AjouteDebug("Connect-3 " + TVT.tvtEVW.error);
                else {

                    if (computersInfosComplete == "0") {
                        AjouteDebug("Connect-4: incorrect company or password ");
                        return null;
                    }

                    // int.Parse throws on a non-numeric id, and the catch turns that into a null
                    // return.
                    TVT.myCompanyID = int.Parse(computersInfosComplete);

                    TVT.loadDatas(0, 2, null);

                    // The database's tvtoolsLocalDir wins over the constructor directory when it
                    // is not empty. Example: "D:\tvt" gives VideosDir "D:\tvt\videos"; the
                    // constructor then copies both values into the singleton.
                    TVToolsDir = TVT.tvt.tvto.tvtoolsLocalDir;
                    if (TVToolsDir == "") {
                        TVToolsDir = TVToolsOptionsDir;
                    }
                    string videosDir = TVToolsDir + "\\videos";

                    TVT.VideosDir = videosDir;
                    TVT.TVToolsDir = TVToolsDir;
                    return TVT;
                }
            } catch (Exception ex) {
                AjouteDebug("connectToDatabases catch error: " + ex.Message.ToString());
            }
            AjouteDebug("connectToDatabase: Cannot connect to Database!!!");
            return null;
        }

        #region EVW
        /// <summary>
        /// Checksum paired with extraitMatru. It adds up the UTF-16 code units of name in a uint,
        /// which wraps without error on overflow. Example: "AB" gives 65 + 66 = 131. Null or empty
        /// gives 0.
        /// </summary>
        private uint calculeHash(String name) { //uint requis pour compatibilité avec c++
            if (name == null || name.Length == 0) return 0;
            uint somme = 0; //uint requis pour compatibilité avec c++

            int maxChar = name.Length;
            for (int i = 0; i < maxChar; i++) {
                somme = somme + name[i]; //calcul somme ascii
            }
            return somme;
        }

        /// <summary>
        /// Decodes key with CryptorEngine.Decrypt and checks a trailing checksum: the text after
        /// the last comma must equal calculeHash of everything before it. The checked text is then
        /// split on commas into name, var1, var2, var3, sv1 and sv2, and sv3 takes the rest.
        /// Returns true only when all six commas are found. On a failed check name holds a status
        /// text instead, and the other outputs stay empty.
        /// </summary>
        private bool extraitMatru(string key, ref string name, ref string var1, ref string var2, ref string var3, ref string sv1, ref string sv2, ref string sv3) {
            bool res = false;
            name = "";
            var1 = "";
            var2 = "";
            var3 = "";
            sv1 = "";
            sv2 = "";
            sv3 = "";
            try {
                // Example: the decrypted text "S,a,b,c,d,e,f,944" passes, because
                // calculeHash("S,a,b,c,d,e,f") is 83 + 6 × 44 + 597 = 944. It then yields name
                // "S", var1 "a" through sv2 "e", and sv3 "f".
                if (key != "") {
                    string cr = everyWhereDatabase.CryptorEngine.Decrypt(key, true);
                    if (cr != null && cr.Length > 0) {
                        int pos = cr.LastIndexOf(',');
                        if (pos != -1) {
                            string siumu = cr.Substring(pos + 1);
                            // UInt16.Parse throws for a non-numeric checksum or one above 65535.
                            // That reaches the outer catch, which logs through TVT and returns
                            // false with name still empty.
                            uint htrouve = UInt16.Parse(siumu);
                            cr = cr.Substring(0, pos);
                            uint hcalcule = calculeHash(cr);
                            if (hcalcule == htrouve) {
                                try {
                                    pos = cr.IndexOf(',');
                                    if (pos != -1) {
                                        // A zero-length field, from two adjacent commas, leaves
                                        // that output empty instead of failing.
                                        if (pos != 0) name = cr.Substring(0, pos);
                                        cr = cr.Substring(pos + 1);
                                        pos = cr.IndexOf(',');
                                        if (pos != -1) {
                                            if (pos != 0) var1 = cr.Substring(0, pos);
                                            cr = cr.Substring(pos + 1);
                                            pos = cr.IndexOf(',');
                                            if (pos != -1) {
                                                if (pos != 0) var2 = cr.Substring(0, pos);
                                                cr = cr.Substring(pos + 1);
                                                pos = cr.IndexOf(',');
                                                if (pos != -1) {
                                                    if (pos != 0) var3 = cr.Substring(0, pos);
                                                    cr = cr.Substring(pos + 1);
                                                    pos = cr.IndexOf(',');
                                                    if (pos != -1) {
                                                        if (pos != 0) sv1 = cr.Substring(0, pos);
                                                        cr = cr.Substring(pos + 1);
                                                        pos = cr.IndexOf(',');
                                                        if (pos != -1) {
                                                            if (pos != 0) sv2 = cr.Substring(0, pos);
                                                            // sv3 is everything after the sixth comma, so it may
                                                            // itself contain commas.
                                                            sv3 = cr.Substring(pos + 1);
                                                            res = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                } catch {
                                }
                            } else {
                                name = "Bad Hash";
                            }
                        } else {
                            name = "no ',' !!!";
                        }
                    } else {
                        name = "decrypt problem";
                    }
                } else {
                    name = "no datas";
                }
            } catch (Exception ex) {
                // Logs through TVT rather than AjouteDebug; connectToDatabases assigns TVT before
                // it calls this method.
                TVT.AjouteDebug("Error extraitMatru:" + ex.Message.ToString());
            }
            return res;
        }

        #endregion EVW

        /// <summary>
        /// BCrypt hash with work factor 10. The returned string carries its salt and cost, so
        /// verifieHash needs only the password and this hash. An empty password gives "" instead of
        /// a hash.
        /// </summary>
        public string passwordHash(string password) {
            if (password == "") return "";
            Chilkat.Crypt2 crypt = new Chilkat.Crypt2();
            // 10 in decimal = Number of iterations Log2(1024)
            crypt.BCryptWorkFactor = 10;
            return crypt.BCryptHash(password);
        }

        /// <summary>
        /// Pairs with passwordHash: an empty password against an empty stored hash counts as a
        /// match, mirroring passwordHash returning "" for "". Every other combination, including an
        /// empty password against a real hash, is checked by BCryptVerify.
        /// </summary>
        public bool verifieHash(string password, string hash) {
            if (password == "" && hash == "") return true;
            Chilkat.Crypt2 crypt = new Chilkat.Crypt2();
            return crypt.BCryptVerify(password, hash);
        }

        /// <summary>
        /// PasswordDeriveBytes turns the fixed passphrase, with no salt, into a 32-byte key.
        /// Rijndael in CBC mode, with its default 128-bit block and PKCS7 padding, encrypts the
        /// UTF-8 bytes using initVectorBytes, and the ciphertext is returned as Base64. Decrypt
        /// reverses it with the same passphrase, IV and key size. Null or empty gives ""; other
        /// failures throw to the caller.
        /// </summary>
        public string Encrypt(string plainText) {
            if (plainText == null || plainText == "") return "";
            string passPhrase = "<ENCRYPTION_PASSPHRASE>";
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            using (var password = new PasswordDeriveBytes(passPhrase, null)) {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC }) {
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes)) {
                        using (var memoryStream = new System.IO.MemoryStream()) {

                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // FlushFinalBlock writes the padded last block; reading
                                // memoryStream before it would miss that block.
                                cryptoStream.FlushFinalBlock();

                                byte[] cipherTextBytes = memoryStream.ToArray();

                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A 16-character ASCII string gives the 16 bytes that a 128-bit block needs as IV. Being
        /// static readonly, it is built once and shared by Encrypt and Decrypt.
        /// </summary>
        private static readonly byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes("tu89geji340t89u2");

        /// <summary>
        /// Reverses Encrypt: decodes the Base64, derives the same key, decrypts and returns the
        /// UTF-8 text. The plaintext buffer is as long as the ciphertext, which is enough because
        /// padding only lengthens data. Invalid Base64 or a different key throws to the caller.
        /// </summary>
        public string Decrypt(string cipherText) {
            if (cipherText == null || cipherText == "") return "";
            string passPhrase = "<ENCRYPTION_PASSPHRASE>";
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            using (var password = new PasswordDeriveBytes(passPhrase, null)) {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC }) {
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes)) {
                        using (var memoryStream = new System.IO.MemoryStream(cipherTextBytes)) {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// CreateDirectory also creates any missing parents. Failures such as access denial are
        /// logged, not thrown.
        /// </summary>
        public void TVTCreateDirectory(string dir) {
            try {
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
            } catch {
                AjouteDebug("TVTCreateDirectory error for " + dir);
            }
        }

        /// <summary>
        /// Creates every directory on the path except the last segment, which is treated as a file
        /// name; callers that want the directory itself append a dummy segment such as \toto.
        /// Example: "C:\a\b\f.txt" creates "C:\a" and then "C:\a\b". For a UNC path the server and
        /// share form the starting prefix, so "\\srv\sh\d\f" creates only "\\srv\sh\d". A path
        /// without any backslash throws inside and is logged.
        /// </summary>
        public void creeTousDirectory(string filename) {
            try {
                string s = filename;
                int p;
                if (s.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase)) {
                    p = s.IndexOf('\\', 2);
                } else {
                    p = s.IndexOf('\\');
                }
                string s1 = s.Substring(0, p);
                s = s.Substring(p + 1);
                if (p != -1 && filename.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase)) {
                    p = s.IndexOf('\\');
                    s1 = s1 + "\\" + s.Substring(0, p);
                    s = s.Substring(p + 1);
                    p = s.IndexOf('\\');
                } else p = s.IndexOf('\\');
                while (p != -1) {
                    s1 = s1 + "\\" + s.Substring(0, p);
                    s = s.Substring(p + 1);
                    TVTCreateDirectory(s1);
                    p = s.IndexOf('\\');
                }
            } catch (Exception ex) {
                AjouteDebug("error in creeTousDirectory1: " + ex.Message);
            }
        }

        /// <summary>
        /// Compares two SecureStrings by copying each into an unmanaged BSTR, reading the length
        /// prefix stored 4 bytes before the data, and comparing byte by byte; it returns at the
        /// first difference. The finally block zeroes and frees both BSTRs on every exit, including
        /// the early returns.
        /// </summary>
        public bool secureStringCompare(SecureString ss1, SecureString ss2) {
            IntPtr lhs = IntPtr.Zero;
            IntPtr rhs = IntPtr.Zero;
            try {
                lhs = Marshal.SecureStringToBSTR(ss1);
                rhs = Marshal.SecureStringToBSTR(ss2);
                // A BSTR's prefix counts bytes, not characters, so the loop covers every byte of
                // both UTF-16 strings.
                var length1 = Marshal.ReadInt32(lhs, -4);
                var length2 = Marshal.ReadInt32(rhs, -4);
                if (length1 == length2) {
                    for (var x = 0; x < length1; ++x) {
                        byte b1 = Marshal.ReadByte(lhs, x);
                        byte b2 = Marshal.ReadByte(rhs, x);
                        if (b1 != b2) return false;
                    }
                } else return false;
                return true;
            } finally {
                if (rhs != IntPtr.Zero) Marshal.ZeroFreeBSTR(rhs);
                if (lhs != IntPtr.Zero) Marshal.ZeroFreeBSTR(lhs);
            }
        }

        /// <summary>
        /// Builds a library-relative path by walking parent links, where level holds the parent's
        /// key in mil. Each ancestor's name is prepended until the level-0 root. If that root has
        /// dirType 2, its name is prepended too and dirType2 becomes true. Example: root 1, A (id
        /// 5, parent 1), B (id 9, parent 5) and item 12 under B; a call for id 12 with "f.mp4"
        /// prepends B, then A, stops at root 1 and gives "A\B\f.mp4". A missing key anywhere
        /// returns "".
        /// </summary>
        public string getFullMediaItemName(Dictionary<int, MediaItems> mil, int id, string name, ref bool dirType2) {
            if (name == null) name = "";
            try {
                int level = mil[id].level;
                if (level == 0) {
                    if (mil[id].dirType == 2) {
                        dirType2 = true;
                    }
                    // A root adds no name of its own; the caller's name is returned as it is.
                    return name;
                } else {
                    if (mil[level].level == 0) {
                        if (mil[level].dirType == 2) {
                            dirType2 = true;
                            name = mil[level].name + "\\" + name;
                        }
                        return name;
                    } else {
                        // Starting from a directory with an empty name avoids a trailing
                        // backslash.
                        if (name != "") name = mil[level].name + "\\" + name;
                        else name = mil[level].name;
                        return getFullMediaItemName(mil, level, name, ref dirType2);
                    }
                }
            } catch {

            }
            return "";
        }

        /// <summary>
        /// Same parent walk as getFullMediaItemName, for schedule groups and without the dirType
        /// case: ancestor names are prepended up to the level-0 root, whose name is left out. Each
        /// call is logged through TVT, and a missing key returns "".
        /// </summary>
        public string getFullGroupName(Dictionary<int, ScheduleGroups> mil, int id, string name) {
            TVT.AjouteDebug("getFullGroupName id=" + id + " name=" + name);
            if (name == null) name = "";
            try {
                int level = mil[id].level;
                if (level == 0) {
                    return name;
                } else {
                    if (mil[level].level == 0) {
                        return name;
                    } else {
                        if (name != "") name = mil[level].name + "\\" + name;
                        else name = mil[level].name;
                        return getFullGroupName(mil, level, name);
                    }
                }
            } catch (Exception ex) {
                if (ex.Message != null)
                    TVT.AjouteDebug("getFullGroupName error for id=" + id + " name=" + name + " " + ex.Message.ToString());
            }
            return "";
        }

        /// <summary>
        /// Path of item id relative to TVToolsDir. It is the item's own name (none for a root) with
        /// its ancestors from getFullMediaItemName, prefixed by the library folder chosen by type:
        /// 0 designs, 1 Videos, 3 commands, 4 Templates, 5 misc\Databases, 6 TVTSTemplate; other
        /// types get no prefix. Example: a type-1 file at "A\B\f.mp4" becomes "Videos\A\B\f.mp4",
        /// and a type-0 root becomes "designs" once the trailing backslash is trimmed. Errors give
        /// "".
        /// </summary>
        public string getFullName(Dictionary<int, MediaItems> mil, int id) {
            String nameD = "";
            try {
                string name = "";
                if (mil[id].level != 0) {
                    name = mil[id].name;
                }
                bool dirType2 = false;
                nameD = getFullMediaItemName(mil, id, name, ref dirType2);
                switch (mil[id].type) {
                    case 0:
                        nameD = "designs\\" + nameD;
                        break;
                    case 1:
                        nameD = "Videos\\" + nameD;
                        break;
                    case 3:
                        nameD = "commands\\" + nameD;
                        break;
                    case 4:
                        nameD = "Templates\\" + nameD;
                        break;
                    case 5:
                        nameD = "misc\\Databases\\" + nameD;
                        break;
                    case 6:
                        nameD = "TVTSTemplate\\" + nameD;
                        break;
                }
                nameD = nameD.TrimEnd('\\');
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("getFullName for id=" + id + " error:" + ex.Message.ToString());
            }
            return nameD;
        }

        /// <summary>
        /// Each of these database helpers builds a fresh TVToolsEveryWhereDatabase from the
        /// decrypted sqlName and sqlOptions, typeBase and the plain sqlPrefix, so it depends on the
        /// constructor having loaded the options. This one sets ok to 1 before reading device
        /// deviceId, and returns null on any exception.
        /// </summary>
        public TVToolsResponseComputersEVW getComputer(int deviceId) {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    tvtEVW.ok = 1;
                    TVToolsResponseComputersEVW res = tvtEVW.getDeviceSQL(deviceId, ref errorM);
                    return res;
                } else {
                    AjouteDebug("getComputer error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("sgetComputer error:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Writes computer through a fresh database object and returns the result of
        /// saveComputerSQL; errorM is logged in either case, and an exception gives false.
        /// </summary>
        public bool saveComputer(TVToolsResponseComputersEVW computer) {
            String errorM = null;
            try {
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    tvtEVW.ok = 1;
                    bool res = tvtEVW.saveComputerSQL(computer, ref errorM);
                    AjouteDebug("saveComputer errorM=" + errorM);
                    return res;
                } else {
                    AjouteDebug("saveComputer error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("saveComputer error:" + ex.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Stores level and levelName for a device. Errors from the database call come back in
        /// errorT, while exceptions here are only logged.
        /// </summary>
        public void saveComputerScheduleLevel(int deviceId, int level, string levelName, ref string errorT) {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    tvtEVW.ok = 1;
                    tvtEVW.saveComputerScheduleLevel(deviceId, level, levelName, ref errorT);
                } else {
                    AjouteDebug("saveComputerScheduleLevel error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("saveComputerScheduleLevel error:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Logs in with the decrypted server password and company and keeps the returned company id
        /// in EVWCompanyID. It then fetches the list of company ids visible from that company and
        /// returns the player PCs of all of them. It returns null when the login reports an error,
        /// when the company list is empty, or on any exception; a non-numeric company id also ends
        /// there through int.Parse.
        /// </summary>
        public List<TVToolsResponseComputersEVW> connectToEveryWhere() {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    tvtEVW.ok = 1;
                    EVWCompanyID = 0;
                    errorM = null;
                    String companyDB = tvtEVW.ConnectSQL(decryptString(mySingletonForTVT.myTVTOptions.serverPassword), decryptString(mySingletonForTVT.myTVTOptions.serverCompany), ref errorM);
                    if (errorM != null && errorM != "") {
                        AjouteDebug("connectToEveryWhere error: " + errorM);
                    } else {
                        EVWCompanyID = int.Parse(companyDB);
                        AjouteDebug("connectToEveryWhere companyID: " + EVWCompanyID);
                        TVToolsResponseGetCompaniesEVW res = tvtEVW.getCompaniesListEVW(EVWCompanyID, ref errorM);
                        int[] companiesIDs = null;
                        // A null res throws and is caught, which also gives null.
                        if (res.id.Count > 0) {
                            companiesIDs = res.id.ToArray();
                            AjouteDebug("connectToEveryWhere company count: " + res.id.Count);
                            List<TVToolsResponseComputersEVW> lst = tvtEVW.getPlayerPCList1(companiesIDs, ref errorM);
                            AjouteDebug("connectToEveryWhere after");
                            return lst;
                        } else {
                            AjouteDebug("connectToEveryWhere NO company!!!!");
                        }
                    }
                } else {
                    AjouteDebug("connectToEveryWhere error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("connectToEveryWhere error:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Passes straight through to the database's statistics query; unlike the helpers above it
        /// leaves ok unchanged. It returns null on exception, and query errors come back in errorT.
        /// </summary>
        public List<statsDiffs> getStatsDiffsSQL(int id, int idDiff, int type, DateTime startDate, DateTime endDate, ref string errorT) {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    return tvtEVW.getStatsDiffsSQL(id, idDiff, type, startDate, endDate, ref errorT);
                } else {
                    AjouteDebug("getStatsDiffsSQL error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("getStatsDiffsSQL error:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Sends com to the database and returns its answer, or null on exception; ok is not set
        /// here either.
        /// </summary>
        public string sendCommandDatabaseSQL(string com, ref string errorT) {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    return tvtEVW.sendCommandDatabaseSQL(com, ref errorT);
                } else {
                    AjouteDebug("sendCommandDatabaseSQL error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("sendCommandDatabaseSQL error:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns one player PC by ID, or null on exception.
        /// </summary>
        public TVToolsResponseComputersEVW getPlayerPCSQL(int ID, ref string errorT) {
            try {
                String errorM = null;
                everyWhereDatabase.TVToolsEveryWhereDatabase tvtEVW = new everyWhereDatabase.TVToolsEveryWhereDatabase(decryptString(mySingletonForTVT.myTVTOptions.sqlName), mySingletonForTVT.myTVTOptions.typeBase, decryptString(mySingletonForTVT.myTVTOptions.sqlOptions), mySingletonForTVT.myTVTOptions.sqlPrefix, ref errorM);
                if (tvtEVW != null) {
                    return tvtEVW.getPlayerPCSQL(ID, ref errorT);
                } else {
                    AjouteDebug("getStatsDiffsSQL error: tvtEVW=null!");
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("getStatsDiffsSQL error:" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Updates device rows in myList from a status string. Each row is first reset to state 1
        /// plus a flag from computer.type: 2 adds 16, 4 adds 32, 5 adds 64, 6 adds 128. The string
        /// is then read as records "§delay§fields§id", with fields separated by '¤'. A row whose
        /// computer.counterID equals id gets 1 added to state when delay exceeds 180, otherwise 2,
        /// plus the decoded fields. Records with fewer than five '¤' separators are skipped.
        /// </summary>
        public void updateDeviceItem(List<everyWhereDatas> myList, string lastRensEVW) {
            if (lastRensEVW == null || lastRensEVW == "") return;
            string lr = lastRensEVW;

            int nbl = 0;

            if (myList != null && myList.Count > 0) {
                nbl = myList.Count;
                for (int i = 0; i < nbl; i++) {
                    myList[i].state = 1;
                    if (myList[i].computer.type == 2) {
                        myList[i].state += 16;
                    }
                    if (myList[i].computer.type == 4) {
                        myList[i].state += 32;
                    }
                    if (myList[i].computer.type == 5) {
                        myList[i].state += 64;
                    }
                    if (myList[i].computer.type == 6) {
                        myList[i].state += 128;
                    }
                }
            }

            while (lr != "" && lr != null) {
                int id = 0;
                int delay = 0;
                string s = "", nv = "", r = "", ap = "", mc = "", lt = "", le = "", mylog = "", id2 = "";
                string psName = "", psAddress = "", drive = "";
                int siumu2 = 0;
                int key = 0;

                // Each pass reads one record. Example: for
                // "§200§v2¤ch\p.xml¤m¤e¤3725¤on¤35¤513¤PS¤addr|log§7", delay is 200, remain is the
                // text up to the next '§', and id 7 is the text after it.
                int i = lr.IndexOf('§');
                if (i == -1) return;
                lr = lr.Substring(i + 1);
                i = lr.IndexOf('§');
                if (i == -1) return;
                s = lr.Substring(0, i);
                lr = lr.Substring(i + 1);
                try {
                    delay = int.Parse(s);
                } catch {
                }
                string remain = "";
                i = lr.IndexOf('§');
                if (i != -1) {
                    remain = lr.Substring(0, i);
                    lr = lr.Substring(i + 1);
                    i = lr.IndexOf('§');
                    if (i != -1) {
                        s = lr.Substring(0, i);
                        // Substring(i) keeps the '§' that starts the next record, so the next pass
                        // finds it at position 0 and skips it.
                        lr = lr.Substring(i);
                    } else {
                        s = lr; lr = null;
                    }
                    try {
                        id = int.Parse(s);
                    } catch {
                    }
                } else {
                    // Without a third '§', the rest of the string is the field block and id stays
                    // 0, which matches only a row whose counterID is 0.
                    remain = lr; lr = null;
                }
                i = remain.IndexOf('¤');
                if (i == -1) continue;
                s = remain.Substring(0, i);
                remain = remain.Substring(i + 1);

                nv = s;

                i = remain.IndexOf('¤');
                if (i == -1) continue;
                s = remain.Substring(0, i);
                remain = remain.Substring(i + 1);
                // The second field splits at its last backslash: "ch\p.xml" gives r "ch", later
                // used as the channel, and ap "p.xml", used as the schedule. With no backslash, r
                // stays empty.
                int pos = s.LastIndexOf('\\');
                if (pos != -1) {
                    r = s.Substring(0, pos);
                    ap = s.Substring(pos + 1);
                } else {
                    ap = s;
                }

                i = remain.IndexOf('¤');
                if (i == -1) continue;
                s = remain.Substring(0, i);
                remain = remain.Substring(i + 1);
                mc = s;

                i = remain.IndexOf('¤');
                if (i == -1) continue;
                s = remain.Substring(0, i);
                remain = remain.Substring(i + 1);
                id2 = s;

                i = remain.IndexOf('¤');
                if (i == -1) continue;
                s = remain.Substring(0, i);
                remain = remain.Substring(i + 1);

                int siumu = 0;
                try {
                    siumu = int.Parse(s);
                } catch {
                }
                // Seconds become H:MM:SS for currentElementSince. Example: 3725 gives 1 hour, 2
                // minutes and 5 seconds, shown as "1:02:05". A non-numeric field parses as 0 and
                // gives "0:00:00".
                int ih = siumu / 3600;
                int im = (siumu % 3600) / 60;
                int sec = (siumu % 60);
                lt = string.Format("{0:D}:{1:D2}:{2:D2}", ih, im, sec);

                // The remaining fields are optional and are read only while separators continue:
                // le, then siumu2, then key, then psName, and finally the tail, which is split at
                // '|' into psAddress and mylog.
                i = remain.IndexOf('¤');
                if (i != -1) {
                    s = remain.Substring(0, i);
                    remain = remain.Substring(i + 1);
                    le = s;

                    i = remain.IndexOf('¤');
                    if (i != -1) {
                        s = remain.Substring(0, i);
                        remain = remain.Substring(i + 1);
                        try {
                            siumu2 = int.Parse(s);
                        } catch {
                        }

                        i = remain.IndexOf('¤');
                        if (i != -1) {
                            s = remain.Substring(0, i);
                            remain = remain.Substring(i + 1);
                            try {
                                key = int.Parse(s);
                            } catch {
                            }

                            i = remain.IndexOf('¤');
                            if (i != -1) {
                                psName = remain.Substring(0, i);
                                remain = remain.Substring(i + 1);

                                i = remain.IndexOf('|'); //sites
                                if (i != -1) {
                                    psAddress = remain.Substring(0, i);
                                    mylog = remain.Substring(i + 1);
                                } else {
                                    psAddress = remain;
                                }
                                psAddress = psAddress.Trim();
                                if (psAddress != "") {
                                    // A '¤' inside the address part separates a drive value, which
                                    // replaces r as channel and is also stored as scheduleLevel.
                                    i = psAddress.IndexOf('¤');
                                    if (i != -1) {
                                        drive = psAddress.Substring(i + 1);
                                        drive = drive.Trim();
                                        psAddress = psAddress.Substring(0, i);
                                        psAddress = psAddress.Trim();
                                    }
                                }
                            }
                        }
                    }
                }

                int counterID = -1;
                if (myList != null && nbl > 0) {
                    for (int i1 = 0; i1 < nbl; i1++) {
                        if (myList[i1].computer.counterID == id) {
                            counterID = i1;
                            break;
                        }
                    }
                }
                everyWhereDatas variable = null;
                if (counterID != -1) {
                    variable = myList[counterID];

                    variable.PCInfo = "";

                    // Example: delay 200 exceeds 180, so state gains 1 and PCInfo reads "no news
                    // since 3mn 20s". Above 3600 the text is H:M:S without padding, so 3725 gives
                    // "1:2:5". At 180 or less, state gains 2 and PCInfo stays empty.
                    if (delay > 180) {
                        variable.state += 1;
                        if (delay > 3600) {
                            int delayHeure = delay / 3600;
                            int delayM = (delay % 3600) / 60;
                            int delayS = (delay % 60);

                            variable.PCInfo = "no news since " + delayHeure + ":" + delayM + ":" + delayS;
                        } else if (delay > 60) {
                            int delayM = (delay) / 60;
                            int delayS = (delay) % 60;

                            variable.PCInfo = "no news since " + delayM + "mn " + delayS + "s";
                        } else {
                            variable.PCInfo = "no news since " + delay + "s";
                        }
                    } else {
                        variable.state += 2;
                    }
                    variable.nomVersion = nv;
                    variable.schedule = ap;
                    if (drive == "") variable.channel = r;
                    else variable.channel = drive;
                    variable.scheduleDate = mc;
                    variable.currentElement = id2;
                    variable.currentElementSince = lt;
                    variable.etatRelai = le;
                    // siumu2 packs two values: the low 4 bits are the reboot count and the rest is
                    // the capture number. Example: 35 gives nbreReboot 3 and numeroCapture 2. A
                    // capture number of 0 leaves the previous one in place.
                    variable.nbreReboot = siumu2 & 0xF;

                    int nc = siumu2 / 16;
                    if (nc != 0) {
                        variable.numeroCapture = nc;
                    }

                    // key packs the error count in its low byte and the screen state above it.
                    // Example: 513 gives nbreError 1 and etatEcran 2.
                    variable.nbreError = key & 0xFF;
                    variable.etatEcran = key / 256;

                    // psName is used only when the delay text did not already fill PCInfo.
                    // psAddress, mylog and drive overwrite their targets only when they are not
                    // empty, so a missing value keeps the earlier one.
                    if (variable.PCInfo == "") {
                        if (psName != "") variable.PCInfo = psName;
                    }

                    if (psAddress != "")
                        variable.PCErreur = psAddress;

                    if (mylog != "")
                        variable.PCInfoWS = mylog;

                    if (drive != "")
                        variable.scheduleLevel = drive;
                }
            }
        }

        /// <summary>
        /// Loads the schedule levels visible to user into TVT.tvt.list_sll, calls putArgument on
        /// each and indexes them by compteur. With doitFullName, roots get their own name as
        /// fullName, and other levels get the path from getFullScheduleLevelName1, which leaves the
        /// root out. Returns null when nothing is loaded. A duplicate compteur throws inside, and
        /// the partly filled dictionary is returned.
        /// </summary>
        public Dictionary<int, ScheduleLevels> getScheduleLevels(TVTUser user, bool doitFullName) {
            Dictionary<int, ScheduleLevels> sll = null;
            try {
                TVT.tvt.list_sll = TVT.tvtEVW.getScheduleLevelsList(TVT.myCompanyID, user);
                if (TVT.tvt.list_sll != null && TVT.tvt.list_sll.Count > 0) {
                    sll = new Dictionary<int, ScheduleLevels>();
                    for (int cnt = TVT.tvt.list_sll.Count, i = 0; i < cnt; i++) {
                        ScheduleLevels ml = TVT.tvt.list_sll[i];
                        ml.putArgument();
                        sll.Add(ml.compteur, ml);
                    }
                    if (doitFullName) {
                        foreach (int i in sll.Keys) {
                            string siumu = sll[i].name;
                            if (sll[i].level == 0) {
                                sll[i].fullName = siumu;
                            } else {
                                sll[i].fullName = getFullScheduleLevelName1(sll, i, siumu);
                            }
                        }
                    }
                }
            } catch {
            }
            return sll;
        }

        /// <summary>
        /// Loads the media items visible to user into TVT.tvt.list_mil and lets TVT.getMediaItems
        /// build the id-keyed dictionary that the methods below take as mil. Any failure gives
        /// null.
        /// </summary>
        public Dictionary<int, MediaItems> getMedias(TVTUser user) {
            Dictionary<int, MediaItems> mil = null;
            try {
                TVT.tvt.list_mil = TVT.tvtEVW.getMediaItemsList(TVT.myCompanyID, user);
                mil = TVT.getMediaItems(TVT.tvt.list_mil, user);
            } catch {
            }
            return mil;
        }

        /// <summary>
        /// True when startingLevel is level itself or one of its ancestors. The loop follows parent
        /// links until it reaches startingLevel or 0, so a startingLevel of 0 accepts any level
        /// present in sll. Example: with B (9) under A (5) under root 1, level 9 with startingLevel
        /// 5 gives true, and with startingLevel 7 gives false. A missing ancestor key gives false.
        /// </summary>
        public bool verifieSiLevelDansStartingLevel(Dictionary<int, ScheduleLevels> sll, TVTUser user, int level, int startingLevel) {
            bool res = false;
            try {
                if (sll.ContainsKey(level)) {
                    int i = level;
                    for (; i != 0 && i != startingLevel; i = sll[i].level) {
                    }
                    if (i == startingLevel) {
                        res = true;
                    }
                }
            } catch {
            }
            return res;
        }

        /// <summary>
        /// Counts comma-separated fields as the number of commas plus one. Example: "a,b,c" gives 3
        /// and "a," gives 2; null or empty gives 0.
        /// </summary>
        public int getNumberOfArgument(string instance) {
            if (instance == null || instance == "") return 0;
            char delim = ',';
            int nb = 0;
            foreach (var c in instance) {
                if (delim == c) {
                    nb++;
                }
            }
            return nb + 1;
        }

        /// <summary>
        /// Returns the field at zero-based index num in a comma list of max fields; the last field,
        /// where num == max - 1, takes the rest of the string. Example: for "p1a,p2b,p3c" with num
        /// 1 and max 3, it skips past the first comma to index 4 and cuts up to the next comma at
        /// 7, giving "p2b". An empty field, a trailing comma or too few commas give "".
        /// </summary>
        public string getSubArgument(string source, int num, int max) {
            if (source == null || source == "") return "";
            int pos = 0;
            int l = source.Length;
            if (num != 0) {
                for (int i = 0; i < num; i++) {
                    pos = source.IndexOf(',', pos);
                    if (pos == -1) return "";
                    if (pos >= l - 1) return "";
                    pos++;
                }
            }
            if (source[pos] == ',') return "";

            if (num == max - 1) {
                return source.Substring(pos);
            } else {
                int pos1 = source.IndexOf(',', pos);
                if (pos == -1) return "";
                else return source.Substring(pos, pos1 - pos);
            }
        }

        /// <summary>
        /// Looks up an entry in a list shaped "number,value¤number,value¤..." sorted by ascending
        /// number, and stops as soon as a larger number appears. Example: in "1,foo¤3,bar¤7,baz",
        /// num 3 returns "bar", num 2 returns "" on reaching 3, and num 7 returns "baz" because the
        /// last entry has no closing '¤'. A non-numeric key throws from int.Parse to the caller.
        /// </summary>
        public string getArgument(string source, int num) {
            int temp1 = -1;
            int temp2 = -1;
            int temp3 = -1;
            if (source == null || source == "") return "";
            while (true) {
                temp2 = source.IndexOf(',', temp1 + 1);
                if (temp2 == -1) return "";
                string temp = source.Substring(temp1 + 1, temp2 - temp1 - 1);
                temp3 = int.Parse(temp);
                if (temp3 > num) return "";
                if (temp3 == num) {
                    temp1 = source.IndexOf('¤', temp2 + 1);
                    if (temp1 == -1) {
                        return source.Substring(temp2 + 1);
                    }
                    return source.Substring(temp2 + 1, temp1 - temp2 - 1);
                }
                temp1 = source.IndexOf('¤', temp2 + 1);
                if (temp1 == -1) {
                    return "";
                }
            }
        }

        /// <summary>
        /// Finds the first comma field whose first three characters equal arg and returns the text
        /// after them. Example: "ABCx1,DEFy2" with "DEF" returns "y2". Fields of three characters
        /// or fewer never match, so an entry with an empty value cannot be found. Exceptions give
        /// "".
        /// </summary>
        public string findArgument(string source, string arg) {
            try {
                int maxfa = getNumberOfArgument(source);
                if (maxfa > 0) {
                    for (int i = 0; i < maxfa; i++) {
                        string tfa = getSubArgument(source, i, maxfa);
                        if (tfa.Length > 3) {
                            string targ = tfa.Substring(0, 3);
                            if (targ == arg) {
                                return tfa.Substring(3);
                            }
                        }
                    }
                }
            } catch {
            }
            return "";
        }

        /// <summary>
        /// Prepends parent names to name until the parent is a root, whose name is left out.
        /// Example: with B (9) under A (5) under root 1, id 9 with name "B" gives "A\B", and id 5
        /// with "A" gives "A". Errors are logged and give "".
        /// </summary>
        public string getFullScheduleLevelName1(Dictionary<int, ScheduleLevels> sll, int id, string name) {
            try {
                int level = sll[id].level;
                if (sll[level].level == 0) {
                    return name;
                } else {
                    name = sll[level].name + "\\" + name;
                    return getFullScheduleLevelName1(sll, level, name);
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("getFullScheduleLevelName1 error:" + ex.Message.ToString());
            }
            return "";
        }

        /// <summary>
        /// Full name of a schedule level from an already loaded dictionary: a root gives "", and
        /// any other level gives its path without the root. An empty dictionary or an unknown id
        /// gives "".
        /// </summary>
        public string getFullScheduleLevelName(Dictionary<int, ScheduleLevels> sll, int id) {
            try {
                if (sll == null || sll.Count == 0) return "";
                string name = "";
                if (sll[id].level == 0) {
                    return name;
                }
                string nameD = sll[id].name;
                return getFullScheduleLevelName1(sll, id, nameD);
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("getFullScheduleLevelName error:" + ex.Message.ToString());
            }
            return "";
        }

        /// <summary>
        /// Same result as the dictionary overload, but it reloads every level for user from the
        /// database on each call.
        /// </summary>
        public string getFullScheduleLevelName(TVTUser user, int id) {
            try {
                Dictionary<int, ScheduleLevels> sll = getScheduleLevels(user, false);
                if (sll == null || sll.Count == 0) return "";
                string name = "";
                if (sll[id].level == 0) {
                    return name;
                }
                string nameD = sll[id].name;
                return getFullScheduleLevelName1(sll, id, nameD);
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("getFullScheduleLevelName error:" + ex.Message.ToString());
            }
            return "";
        }

        /// <summary>
        /// Returns the first root (level 0) with the given dirType and type, in dictionary
        /// enumeration order, or 0 when none matches.
        /// </summary>
        public int chercheMediaItemID(Dictionary<int, MediaItems> mil, int dirType, int type) {
            foreach (int i in mil.Keys) {
                if (mil[i].level == 0 && mil[i].dirType == dirType && mil[i].type == type) {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// premier jour de la semaine qui contient le jour de la date envoyée.
        /// </summary>
        /// <param name="dt">date envoyée</param>
        /// <param name="debut">jour de debut de la semaine (0 = lundi, 6 = dimanche)</param>
        /// <returns></returns>
        public DateTime getDateDebutSemaine(DateTime dt, int debut) {
            // debut counts from Monday (0) to Sunday (6); other values keep Monday. DayOfWeek
            // numbers Sunday as 0, so a negative difference wraps by adding 7. Example: a Sunday
            // with debut 0 gives 0 - 1 = -1, then 6, returning the Monday six days earlier; a
            // Wednesday goes back 2 days. The time of day is dropped.
            DayOfWeek day = DayOfWeek.Monday;
            switch (debut) {
                case 0:
                    day = DayOfWeek.Monday;
                    break;
                case 1:
                    day = DayOfWeek.Tuesday;
                    break;
                case 2:
                    day = DayOfWeek.Wednesday;
                    break;
                case 3:
                    day = DayOfWeek.Thursday;
                    break;
                case 4:
                    day = DayOfWeek.Friday;
                    break;
                case 5:
                    day = DayOfWeek.Saturday;
                    break;
                case 6:
                    day = DayOfWeek.Sunday;
                    break;
            }
            int cnt = (int)dt.DayOfWeek - (int)day;
            if (cnt < 0) {
                cnt = cnt + 7;
            }
            return dt.AddDays(-1 * cnt).Date;
        }

        /// <summary>
        /// Sunday at midnight ending the Monday-started week that contains dt. It uses the same
        /// Monday arithmetic as getDateDebutSemaine with debut 0, then adds 6 days.
        /// </summary>
        public DateTime getDateFinSemaine(DateTime dt) {
            DayOfWeek day = DayOfWeek.Monday;
            int cnt = (int)dt.DayOfWeek - (int)day;
            if (cnt < 0) {
                cnt = cnt + 7;
            }
            dt = (dt.AddDays(-1 * cnt)).Date;
            return dt.AddDays(6).Date;
        }

        /// <summary>
        /// premier jour du mois
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DateTime getDateDebutMois(DateTime dt) {
            // Midnight on day 1 of dt's month; the new DateTime has Kind Unspecified whatever dt's
            // Kind was.
            return new DateTime(dt.Year, dt.Month, 1);
        }

        /// <summary>
        /// Returns midnight on the first day of the following month, not the last day of dt's
        /// month; December rolls over to January of the next year. getStatsText prints this value
        /// as the end of a month range.
        /// </summary>
        public DateTime getDateFinMois(DateTime dt) {
            DateTime dt1 = new DateTime(dt.Year, dt.Month, 1);
            return dt1.AddMonths(1);
        }

        /// <summary>
        /// Builds text describing a statistics condition from TVT message ids, with sr appended
        /// after each part. stat.type selects the section and stat.type1 the variant. A maDate
        /// equal to the dt1 sentinel counts as "no date" and prints message 2209. Dates are printed
        /// as yyyy-MM-dd. If TVT has no messages loaded yet, they are first loaded from
        /// TVTScheduler\languages\french.xml under TVToolsOptionsDir.
        /// </summary>
        public string getStatsText(conditionStats stat, string sr) {
            if (TVT.msgf == null || TVT.msgf.mil == null || TVT.msgf.mil.Count == 0) {
                string filename = TVToolsOptionsDir + @"\TVTScheduler\languages\french.xml";
                TVT.chargeMessage(filename);
            }
            string rt = "";
            CultureInfo myFR = new CultureInfo("fr-FR");
            DateTime dt1 = new DateTime(1900, 1, 1);

            switch (stat.type) {
                case 1:
                    rt += TVT.getMessage(2197) + sr;
                    switch (stat.type1) {
                        case 0:
                            rt += TVT.getMessage(2201) + sr;
                            break;
                        case 1:
                            rt += TVT.getMessage(2202) + sr;
                            break;
                        case 2:
                            rt += TVT.getMessage(2203) + sr;
                            if (stat.maDate != dt1) {
                                rt += TVT.getMessage(2203) + "=" + stat.maDate.ToString("yyyy-MM-dd", myFR) + sr;
                            } else {
                                rt += TVT.getMessage(2209);
                            }
                            break;
                    }
                    break;
                case 2:
                    rt += TVT.getMessage(2198) + sr;
                    switch (stat.type1) {
                        case 0:
                            rt += TVT.getMessage(2204) + sr;
                            break;
                        case 1:
                            rt += TVT.getMessage(2205) + sr;
                            break;
                        case 2:
                            // type2 serves both as the start-of-week index for getDateDebutSemaine
                            // and, in the switch below, to pick the weekday message; the range
                            // ends 6 days after its start.
                            if (stat.maDate != dt1) {
                                DateTime dt = getDateDebutSemaine(stat.maDate, stat.type2);
                                DateTime dt2 = dt.AddDays(6);
                                rt += TVT.getMessage(1884) + " " + dt.ToString("yyyy-MM-dd", myFR) + " " + TVT.getMessage(1880) + " " + dt2.ToString("yyyy-MM-dd", myFR) + sr;
                            } else {
                                rt += TVT.getMessage(2209) + sr;
                            }
                            break;
                    }
                    rt += TVT.getMessage(2211) + ":";
                    switch (stat.type2) {
                        case 0:
                            rt += TVT.getMessage(330);
                            break;
                        case 1:
                            rt += TVT.getMessage(331);
                            break;
                        case 2:
                            rt += TVT.getMessage(332);
                            break;
                        case 3:
                            rt += TVT.getMessage(333);
                            break;
                        case 4:
                            rt += TVT.getMessage(334);
                            break;
                        case 5:
                            rt += TVT.getMessage(335);
                            break;
                        case 6:
                            rt += TVT.getMessage(329);
                            break;
                    }
                    rt += sr;
                    break;
                case 3:
                    rt += TVT.getMessage(2199) + sr;
                    switch (stat.type1) {
                        case 0:
                            rt += TVT.getMessage(2207) + sr;
                            break;
                        case 1:
                            if (stat.maDate != dt1) {
                                // Month ranges end at getDateFinMois, which is the first day of
                                // the following month.
                                rt += TVT.getMessage(1884) + " " + getDateDebutMois(stat.maDate).ToString("yyyy-MM-dd", myFR) + " " + TVT.getMessage(1880) + " " + getDateFinMois(stat.maDate).ToString("yyyy-MM-dd", myFR) + sr;
                            } else {
                                rt += TVT.getMessage(2209) + sr;
                            }
                            break;
                        case 2:
                            rt += TVT.getMessage(1884) + " " + stat.startDate.ToString("yyyy-MM-dd", myFR) + " " + TVT.getMessage(1880) + " " + stat.endDate.ToString("yyyy-MM-dd", myFR) + sr;
                            break;
                    }
                    break;
                case 4:
                    rt += TVT.getMessage(2200) + sr;
                    // Needs both maDate and maDate1; if either holds the dt1 sentinel, only
                    // message 2209 is printed.
                    if (stat.maDate == dt1 || stat.maDate1 == dt1) {
                        rt += TVT.getMessage(2209) + sr;
                    } else {
                        rt += TVT.getMessage(1884) + " " + stat.maDate.ToString("yyyy-MM-dd", myFR) + " " + TVT.getMessage(1880) + " " + stat.maDate1.ToString("yyyy-MM-dd", myFR) + sr;
                    }
                    break;
            }
            // includeSubvel 1 appends message 2480 only when that message exists and is not empty.
            if (stat.includeSubvel == 1) {
                string s1 = TVT.getMessage(2480);
                if (s1 != null && s1 != "") {
                    rt += s1 + sr;
                }
            }

            return rt;
        }

        /// <summary>
        /// Depth-first list of every media item below directory u. It reads the database one level
        /// at a time and appends to userl, which is created the first time it is needed. Runs only
        /// when TVT.modeServer is 0 and otherwise returns null. When u is null or not a directory
        /// (dirType 1), userl comes back unchanged, possibly null.
        /// </summary>
        public List<MediaItems> getAllChildMedias(MediaItems u, List<MediaItems> userl) {
            if (TVT.modeServer != 0) {
                AjouteDebug("getAllChildMedias only on server!");
                return null;
            }
            try {
                if (u != null && u.dirType == 1) {
                    List<MediaItems> mitl = TVT.tvtEVW.getMediaItemFromLevelSQL(TVT.myCompanyID, u.compteur, null, "", false, "");
                    if (mitl != null && mitl.Count > 0) {
                        if (userl == null) userl = new List<MediaItems>();
                        for (var cnt = 0; cnt < mitl.Count; cnt++) {
                            userl.Add(mitl[cnt]);
                            if (mitl[cnt].dirType == 1) {
                                userl = getAllChildMedias(mitl[cnt], userl);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                AjouteDebug("getAllChildMedias Exception=" + ex.Message);
            }
            return userl;
        }

        /// <summary>
        /// Chooses the library entry point for one media type: the type's root directory, replaced
        /// by the user's stored starting level for that type if mil contains it. An unknown stored
        /// level is reset to 0 on the user object itself. When the user has no starting level, flag
        /// bit 2 is clear and bufVX[11] bit 14 is set, 0 is returned instead. Types 4, 5 and 6 also
        /// set their root's title from a message. Type 3 takes the stored level unchecked and skips
        /// the bit rule, and other types give 0.
        /// </summary>
        public int getStartingLevel(Dictionary<int, MediaItems> mil, TVTUser myTVTUser, int type) {
            bool specialLibraries = getBitFromValue(TVT.tvt.tvto.bufVX[11], 14);
            int level = 0;
            switch (type) {
                case 0:
                    level = chercheMediaItemID(mil, 1, 0);
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelDesigns != 0) {
                            try {
                                // The indexer read only tests presence: a missing key throws, and
                                // the catch resets the stored value.
                                var name2 = mil[myTVTUser.startingLevelDesigns].name;
                                level = myTVTUser.startingLevelDesigns;
                            } catch {
                                myTVTUser.startingLevelDesigns = 0;
                            }
                        }
                        if (myTVTUser.startingLevelDesigns == 0) {
                            bool hola = getBitFromValue(myTVTUser.flag, 2);
                            if (!hola && specialLibraries) {
                                level = 0;
                            }
                        }
                    }
                    break;
                case 1:
                    level = chercheMediaItemID(mil, 1, 1);
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelVideos != 0) {
                            try {
                                var name2 = mil[myTVTUser.startingLevelVideos].name;
                                level = myTVTUser.startingLevelVideos;
                            } catch {
                                myTVTUser.startingLevelVideos = 0;
                            }
                        }
                        if (myTVTUser.startingLevelVideos == 0) {
                            bool hola = getBitFromValue(myTVTUser.flag, 2);
                            if (!hola && specialLibraries) {
                                level = 0;
                            }
                        }
                    }
                    break;
                case 3:
                    level = chercheMediaItemID(mil, 1, 3);
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelCommands != 0) {
                            level = myTVTUser.startingLevelCommands;
                        }
                    }
                    break;
                case 4:
                    level = chercheMediaItemID(mil, 1, 4);
                    if (level != 0) {
                        mil[level].title = TVT.getMessage(1122);
                    }
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelTemplates != 0) {
                            try {
                                var name2 = mil[myTVTUser.startingLevelTemplates].name;
                                level = myTVTUser.startingLevelTemplates;
                            } catch {
                                myTVTUser.startingLevelTemplates = 0;
                            }
                        }
                        if (myTVTUser.startingLevelTemplates == 0) {
                            bool hola = getBitFromValue(myTVTUser.flag, 2);
                            if (!hola && specialLibraries) {
                                level = 0;
                            }
                        }
                    }
                    break;
                case 5:
                    level = chercheMediaItemID(mil, 1, 5);
                    if (level != 0) {
                        mil[level].title = TVT.getMessage(1611);
                    }
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelDatabase != 0) {
                            try {
                                var name2 = mil[myTVTUser.startingLevelDatabase].name;
                                level = myTVTUser.startingLevelDatabase;
                            } catch {
                                myTVTUser.startingLevelDatabase = 0;
                            }
                        }
                        if (myTVTUser.startingLevelDatabase == 0) {
                            bool hola = getBitFromValue(myTVTUser.flag, 2);
                            if (!hola && specialLibraries) {
                                level = 0;
                            }
                        }
                    }
                    break;
                case 6:
                    level = chercheMediaItemID(mil, 1, 6);
                    if (level != 0) {
                        mil[level].title = TVT.getMessage(1653);
                    }
                    if (myTVTUser != null) {
                        if (myTVTUser.startingLevelTemplates1b != 0) {
                            try {
                                var name2 = mil[myTVTUser.startingLevelTemplates1b].name;
                                level = myTVTUser.startingLevelTemplates1b;
                            } catch {
                                myTVTUser.startingLevelTemplates1b = 0;
                            }
                        }
                        if (myTVTUser.startingLevelTemplates1b == 0) {
                            bool hola = getBitFromValue(myTVTUser.flag, 2);
                            if (!hola && specialLibraries) {
                                level = 0;
                            }
                        }
                    }
                    break;
            }
            return level;
        }

        /// <summary>
        /// Lists the library root ids a user may open for one media mode. It starts from
        /// getStartingLevel (mode 3 uses its own rule) and adds extra roots from five rights slots,
        /// each kept only when present in mil. Videos also add every root of dirType 2, so an id
        /// may appear twice. Modes other than 1, 3, 4 and 5 are treated as designs. mil comes from
        /// getMedias, and a failed load makes mil null, so the lookups below throw.
        /// </summary>
        public List<int> getMediasMasterLevels(TVTUser myTVTUser, int mode) {
            Dictionary<int, MediaItems> mil = getMedias(myTVTUser);
            List<int> res = new List<int>();
            int level = 0;
            int cnt = 0, ii = 0;
            switch (mode) {
                default: // designs libraries
                    level = getStartingLevel(mil, myTVTUser, 0);
                    if (level != 0)
                        res.Add(level);
                    if (myTVTUser != null) {
                        ii = 470;
                        // cnt takes 0, 2, 4, 6 and 8, so for designs the slots read are
                        // myTVTUser.R.rights[470], [472], [474], [476] and [478]. The other modes
                        // use bases 480, 490 and 520 the same way.
                        for (cnt = 0; cnt < 10; cnt += 2) {
                            if (myTVTUser.R.rights[ii + cnt] != 0) {
                                level = myTVTUser.R.rights[ii + cnt];
                                if (mil.ContainsKey(level)) {
                                    res.Add(level);
                                }
                            }
                        }
                    }
                    break;
                case 1: // videos libraries
                    level = getStartingLevel(mil, myTVTUser, 1);
                    if (level != 0)
                        res.Add(level);
                    if (myTVTUser != null) {
                        ii = 480;
                        for (cnt = 0; cnt < 10; cnt += 2) {
                            if (myTVTUser.R.rights[ii + cnt] != 0) {
                                level = myTVTUser.R.rights[ii + cnt];
                                if (mil.ContainsKey(level)) {
                                    res.Add(level);
                                }
                            }
                        }
                    }
                    foreach (int j in mil.Keys) {
                        if (mil[j].level == 0 && mil[j].dirType == 2 && mil[j].type == 1) {
                            res.Add(j);
                        }
                    }
                    break;
                case 3: // commands libraries
                    level = chercheMediaItemID(mil, 1, 3);
                    if (myTVTUser != null && myTVTUser.startingLevelCommands != 0) {
                        level = myTVTUser.startingLevelCommands;
                    }
                    if (level != 0)
                        res.Add(level);
                    break;
                case 4: // pages libraries
                    level = getStartingLevel(mil, myTVTUser, 4);
                    if (level != 0)
                        res.Add(level);
                    // Page libraries read the extra slots only when bit 0 of the user's flag is
                    // clear.
                    if (myTVTUser != null && (myTVTUser.flag & 1) == 0) {
                        ii = 490;
                        for (cnt = 0; cnt < 10; cnt += 2) {
                            if (myTVTUser.R.rights[ii + cnt] != 0) {
                                level = myTVTUser.R.rights[ii + cnt];
                                if (mil.ContainsKey(level)) {
                                    res.Add(level);
                                }
                            }
                        }
                    }
                    break;
                case 5: // databases libraries
                    level = getStartingLevel(mil, myTVTUser, 5);
                    if (level != 0)
                        res.Add(level);
                    if (myTVTUser != null) {
                        ii = 520;
                        for (cnt = 0; cnt < 10; cnt += 2) {
                            if (myTVTUser.R.rights[ii + cnt] != 0) {
                                level = myTVTUser.R.rights[ii + cnt];
                                if (mil.ContainsKey(level)) {
                                    res.Add(level);
                                }
                            }
                        }
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Converts text for RTF by replacing each '\n' with the paragraph control word "\par ".
        /// '\r' and all other characters are copied unchanged. Example: "a\nb" becomes "a\par b".
        /// Null or empty gives "".
        /// </summary>
        public string retourChariot(string source) {
            if (source == null || source == "") return "";
            string s1 = "";
            int l = source.Length;

            for (int i = 0; i < source.Length; i++) {
                if (source[i] == '\n') s1 += @"\par ";
                else {
                    s1 += source[i].ToString();
                }
            }
            return s1;
        }

        /// <summary>
        /// Fallback duration probe. It runs vlc.exe from TVToolsLocalDirectory\prive\vlcCloud with
        /// dummy audio, video and interface modules, then reads an integer from nts4.txt in that
        /// folder once the process has exited. nts4.txt is deleted first so a value from an earlier
        /// run is never read. Any failure, including a missing or non-numeric file, gives 0.
        /// </summary>
        public int getVideoDuration(string realName) {
            int res = 0;
            try {
                string shortPath = realName;
                AjouteDebug("getVideoDuration: filename: " + realName + " shortPath:" + shortPath.ToString());
                string pluginPath = TVT.TVToolsLocalDirectory + @"\prive\vlcCloud\plugins\";
                string filename = TVT.TVToolsLocalDirectory + @"\prive\vlcCloud\nts4.txt";
                // delete nts4.txt if exist
                try {
                    if (System.IO.File.Exists(filename)) {
                        System.IO.File.Delete(filename);
                    }
                } catch {
                }

                string vlcPath = TVT.TVToolsLocalDirectory + @"\prive\vlcCloud\vlc.exe";
                // Without the executable there is nothing to run, so 0 is returned before any
                // process starts.
                if (!System.IO.File.Exists(vlcPath)) {
                    AjouteDebug("!!!!! getVideoDuration: cannot find " + vlcPath);
                    return 0;
                }

                Process process = null;
                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                procStartInfo.FileName = "vlc.exe";
                procStartInfo.WorkingDirectory = TVT.TVToolsLocalDirectory + @"\prive\vlcCloud";
                procStartInfo.Arguments = "\"" + shortPath.ToString()
                    + "\" " + "--nts4=1 --run-time=1 "
                    + "--vout=dummy --aout=dummy --intf=dummy --dummy-quiet --ignore-config "
                    + "--plugin-path=" + pluginPath + " vlc://quit";
                procStartInfo.CreateNoWindow = true;
                procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                AjouteDebug(procStartInfo.Arguments);
                process = Process.Start(procStartInfo);

                // Up to 100 polls of 100 ms, about 10 seconds in all; the result file is read only
                // after the process has exited.
                for (int i = 0; i < 100; i++) {
                    if (process.HasExited) {
                        AjouteDebug("VLC exited, look at " + filename);
                        try {
                            StreamReader sr = new StreamReader(filename);
                            AjouteDebug("VLC exited P1");
                            var data = sr.ReadToEnd();
                            AjouteDebug("getVideoDuration read duration= " + data);
                            res = int.Parse(data);
                            sr.Close();
                        } catch {
                        }
                        break;
                    } else {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                if (!process.HasExited) {
                    // A process still running after the polling window is killed, and res keeps 0.
                    process.Kill();
                }
                process.Close();
                process.Dispose();
                process = null;
            }
            catch (Exception e) {
                AjouteDebug(e.Message);
            }
            return res;
        }

        /// <summary>
        /// Accepts any name when bufVX[9] bit 2 is set. Otherwise the lowercased name, without
        /// directory or extension, may contain only a to z, 0 to 9, space, '_' and '-'. Example:
        /// "Mon fichier-1.pdf" passes and "été.jpg" fails on 'é'. An empty base name passes.
        /// chercheMediaItemsTraiteFile renames new files that fail this test.
        /// </summary>
        public bool valideNomDirectory(string name) {
            bool flag = getBitFromValue(TVT.tvt.tvto.bufVX[9], 2);
            if (flag) return true;

            bool res = true;

            string nom = System.IO.Path.GetFileNameWithoutExtension(name);
            try {
                string nom1 = nom.ToLower();

                for (int i = nom1.Length, j = 0; j < i; j++) {
                    char c = nom1[j];
                    if (((((c >= 'a') && (c <= 'z')) || ((c >= '0') && (c <= '9'))) || ((c == ' ') || (c == '_'))) || (c == '-')) {
                    } else {
                        res = false;
                        break;
                    }
                }
            } catch (Exception ex) {
                TVT.AjouteDebug("valideNomDirectory Error:" + ex.Message.ToString());
            }
            return res;
        }

        /// <summary>
        /// Id of an existing directory named newFilename under level for the given type, or 0 when
        /// the name is missing or belongs to a file.
        /// </summary>
        public int chercheMediaItemsDirectory(int level, int type, int dirType, string newFilename) {
            MediaItems mi = TVT.tvtEVW.chercheMediaItemFromNameSQL(newFilename, level, type);
            if (mi != null && mi.dirType == 1) {
                return mi.compteur;
            }
            return 0;
        }

        /// <summary>
        /// Creates a media item record through tvtEVW and returns it, or null on any exception. For
        /// type 1 files with one of the listed video extensions, modePlus is 1 unless bufVX[11] bit
        /// 11 is set. putArgument runs on the new record before finChangementPourMediaItem is
        /// called.
        /// </summary>
        public MediaItems createMediaItems(int level, int type, int dirType, int company_ID, string name, string filename, int duration, bool signaleChangement, string fileNamePourExt, string user = "") {
            MediaItems mei = null;
            try {
                int modePlus = 0;
                if (type == 1 && fileNamePourExt != "") {
                    string ext = System.IO.Path.GetExtension(fileNamePourExt);
                    ext = ext.ToLower();
                    if (ext == ".mov" || ext == ".m4v" || ext == ".mkv" || ext == ".flv" || ext == ".avi" || ext == ".wmv" || ext == ".mp4" || ext == ".m4p" || ext == ".mpg" || ext == ".mpeg" || ext == ".m2v") {
                        if (!getBitFromValue(TVT.tvt.tvto.bufVX[11], 11)) {
                            modePlus = 1;
                        }
                    }
                }

                mei = TVT.tvtEVW.createMediaItems(level, type, dirType, company_ID, name, filename, duration, modePlus, "");
                mei.putArgument();
                // on envoi un signal aux scanners après sauvegarde éventuelle
                if (signaleChangement) {
                    TVT.tvtEVW.finChangementPourMediaItem(0, 2, TVT.IDMachine, mei.compteur, 4, "DorvoMex");
                }
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("createMediaItems error:" + ex.Message);
            }
            return mei;
        }

        /// <summary>
        /// Re-encodes type 1 files whose name contains ".jpg" (case-sensitive) and whose content
        /// sniffs as "image/x-png". The file is moved to temp\&lt;base&gt;_original.jpg and drawn
        /// into a new 24-bit bitmap of the same size. That bitmap is saved as JPEG under the former
        /// path with the former LastWriteTime, and the moved copy is deleted. If no JPEG appears,
        /// the copy is moved back. The count is logged, and any exception ends the whole scan.
        /// </summary>
        public void testJPG(TVTUser myTVTUser) {
            AjouteDebug("testJPEG");
            try {
                int nb = 0;
                Dictionary<int, MediaItems> mildS = getMedias(null);
                foreach (int i in mildS.Keys) {
                    if (mildS[i].type == 1 && mildS[i].dirType == 0) {
                        if (mildS[i].name.Contains(".jpg")) {
                            string s = TVT.TVToolsDir + "\\" + getFullName(mildS, mildS[i].compteur);
                            if (System.IO.File.Exists(s)) {
                                string mimeType = getMimeFromFile(s);
                                if (mimeType == "image/x-png") {
                                    nb++;
                                    AjouteDebug("Progressive JPEG found for " + s);
                                    string finale = System.IO.Path.GetDirectoryName(s) + @"\temp\" + System.IO.Path.GetFileNameWithoutExtension(s) + "_original" + System.IO.Path.GetExtension(s);
                                    System.IO.FileInfo fi = new System.IO.FileInfo(s);
                                    if (System.IO.File.Exists(finale)) {
                                        try {
                                            System.IO.File.Delete(finale);
                                        }
                                        catch {

                                        }
                                    }
                                    System.IO.File.Move(s, finale);
                                    System.Drawing.Image image = System.Drawing.Image.FromFile(finale);
                                    System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destImage)) {
                                        g.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width,
                                            image.Height));
                                    }
                                    image.Dispose();
                                    destImage.Save(s, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    destImage.Dispose();
                                    if (System.IO.File.Exists(s)) {
                                        AjouteDebug("Progressive JPEG transcode succeeded!");
                                        System.IO.FileInfo fi2 = new System.IO.FileInfo(s);
                                        // Restoring LastWriteTime keeps the timestamp-keyed
                                        // duration and thumbnail sidecars in temp valid for the
                                        // rewritten file.
                                        fi2.LastWriteTime = fi.LastWriteTime;
                                        try {
                                            System.IO.File.Delete(finale);
                                        }
                                        catch {

                                        }
                                    } else {
                                        AjouteDebug("Progressive JPEG transcode no success!");
                                        System.IO.File.Move(finale, s);
                                        System.IO.FileInfo fi2 = new System.IO.FileInfo(s);
                                        fi2.LastWriteTime = fi.LastWriteTime;
                                    }
                                }
                            } else {
                                AjouteDebug("cannot find " + s);
                            }
                        }
                    }
                }
                AjouteDebug("transcoded count=" + nb);
            } catch (Exception ex) {
                AjouteDebug("testJPEG catch error: " + ex.Message);
            }
            AjouteDebug("testJPEG fin");
        }

        /// <summary>
        /// Shrinks a png, jpg or jpeg so it fits inside maxW by maxH, keeping its aspect ratio. The
        /// image is renamed to &lt;base&gt;_original&lt;ext&gt; in the same folder,
        /// tvtMediaInfos.ImageProcessing writes the resized file under the former name, and the
        /// copy is deleted. Returns true only when a resize was attempted; missing files, other
        /// extensions, images already inside the box and exceptions give false.
        /// </summary>
        public bool limitImageSize(string name, int maxW, int maxH) {
            try {
                if (!System.IO.File.Exists(name)) {
                    return false;
                }
                string ext = System.IO.Path.GetExtension(name).ToLower();
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") {
                    return false;
                }

                tvtMediaInfos mi = new tvtMediaInfos();
                mi.fillInfos(name);
                int sizex = (int)mi.width;
                int sizey = (int)mi.height;
                AjouteDebug("limitImageSize " + name + " " + sizex + "x" + sizey);
                // Width is clamped first when it overflows, otherwise height, and then the other
                // side is checked. Example: 4000x3000 into 1920x1080 first gives 1920x1440; the
                // height still overflows, so it becomes 1080 and the width 1080 / 0.75 = 1440,
                // giving 1440x1080.
                if (sizex > maxW || sizey > maxH) {
                    if (sizex > maxW) {
                        float ratio = ((float)sizey) / ((float)sizex);
                        sizex = maxW;
                        sizey = (int)(ratio * sizex);
                        if (sizey > maxH) {
                            sizey = maxH;
                            sizex = (int)(sizey / ratio);
                        }
                    } else {
                        float ratio = ((float)sizex) / ((float)sizey);
                        sizey = maxH;
                        sizex = (int)(ratio * sizey);
                        if (sizex > maxW) {
                            sizex = maxW;
                            sizey = (int)(sizex / ratio);
                        }
                    }
                    // Float truncation can land a pixel or two away from standard sizes, and these
                    // lines snap such values back. Example: 2500x1405 into 1920x1200 gives 1405 /
                    // 2500 × 1920 = 1079.04, truncated to 1079, then snapped to 1080.
                    if (sizex == 1920 && (sizey >= 1078 && sizey <= 1082)) sizey = 1080;
                    if (sizey == 1920 && (sizex >= 1078 && sizex <= 1082)) sizex = 1080;
                    if (sizex == 3840 && (sizey >= 2156 && sizey <= 2164)) sizey = 2160;
                    if (sizey == 3840 && (sizex >= 2156 && sizex <= 2164)) sizex = 2160;
                    AjouteDebug("must reduce to " + sizex + "x" + sizey);
                    System.IO.FileInfo fi = new System.IO.FileInfo(name);
                    string finale = System.IO.Path.GetDirectoryName(name) + @"\" + System.IO.Path.GetFileNameWithoutExtension(name) + "_original" + System.IO.Path.GetExtension(name);
                    AjouteDebug("finale=" + finale);
                    if (System.IO.File.Exists(finale)) {
                        try {
                            System.IO.File.Delete(finale);
                        }
                        catch {
                        }
                    }
                    System.IO.File.Move(name, finale);
                    tvtMediaInfos.ImageProcessing(finale, name, sizex, sizey);
                    try {
                        System.IO.File.Delete(finale);
                    }
                    catch {
                    }
                    return true;
                }
            } catch (Exception ex) {
                if (ex.Message != null) {
                    AjouteDebug("limitImageSize exception: " + ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds directory level and, recursively, every item below it to mils under the lowercase
        /// absolute path TVToolsDir\getFullName. It clears tempBool on each item so the scan can
        /// mark what it finds on disk. Each directory visit walks all of mil to find its children.
        /// Mode 8 uses this instead of construitMILS; a path already present keeps its first item.
        /// </summary>
        public void construitMILSLevel(Dictionary<int, MediaItems> mil, ref Dictionary<string, MediaItems> mils, int level, int mode) {
            TVT.AjouteDebug("building MediaItems list level");
            string s = TVT.TVToolsDir + "\\" + getFullName(mil, level);
            s = s.ToLower();
            if (!mils.ContainsKey(s)) {
                mils.Add(s, mil[level]);
            } else {
                TVT.AjouteDebug("dir allready added " + s);
            }
            mil[level].tempBool = false;
            int cr = mil[level].compteur;

            foreach (KeyValuePair<int, MediaItems> mis in mil) {
                try {
                    MediaItems mi = mis.Value;
                    if (mi.level == cr) {
                        if (mi.dirType == 1) {
                            construitMILSLevel(mil, ref mils, mi.compteur, mode);
                        } else {
                            s = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                            s = s.ToLower();
                            if (!mils.ContainsKey(s)) {
                                mils.Add(s, mi);
                            } else {
                                TVT.AjouteDebug("file allready added!" + s);
                            }
                            mi.tempBool = false;
                        }
                    }
                } catch (Exception ex) {
                    if (ex.Message != null) {
                        AjouteDebug("construitMILS: " + ex.Message);
                    }
                }
            }

        }

        /// <summary>
        /// Clears tempBool for every mapped item of one type, so the scan that follows starts with
        /// all of them unseen.
        /// </summary>
        private void resetTempBool(Dictionary<string, MediaItems> mils, int type) {
            foreach (KeyValuePair<string, MediaItems> mis in mils) {
                try {
                    MediaItems mi = mis.Value;
                    if (mi != null && mi.type == type) {
                        mi.tempBool = false;
                    }
                } catch {
                }
            }
        }

        /// <summary>
        /// True when top is a strict ancestor of ID, found by following parent links up to a root.
        /// Example: with B (9) under A (5) under root 1, ID 9 gives true for top 5 or 1 and false
        /// for top 9. top 0 never matches, because the loop stops before reading a root's level.
        /// Missing keys give false.
        /// </summary>
        private bool regardeSiDoitTester(Dictionary<int, MediaItems> mil, int ID, int top) {
            try {
                MediaItems mi = mil[ID];
                while (mi != null && mi.level != 0) {
                    if (mi.level == top) return true;
                    mi = mil[mi.level];
                }
            } catch { }
            return false;
        }

        /// <summary>
        /// Deletes records of one type whose file or folder has disappeared. It takes non-root
        /// items the scan did not mark (tempBool false), restricted to descendants of level when
        /// level is not 0, whose computed path is missing on disk. It also deletes any item below
        /// level with an empty name; with level 0 this second pass finds nothing, because
        /// regardeSiDoitTester never accepts 0. Each deletion increments mediasNumber.
        /// </summary>
        private void testeSiDoitVirerMediaItems(Dictionary<string, MediaItems> mils, Dictionary<int, MediaItems> mil, int type, int level) {
            List<MediaItems> li = new List<MediaItems>();
            foreach (KeyValuePair<string, MediaItems> mis in mils) {
                try {
                    MediaItems mi = mis.Value;
                    if (mi != null && mi.type == type) {
                        if (mi.level != 0 && !mi.tempBool) {
                            bool doIt = true;
                            if (level != 0) {
                                doIt = regardeSiDoitTester(mil, mi.compteur, level);
                            }
                            if (doIt) {
                                string s = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                                if (mi.dirType == 0) {
                                    if (!System.IO.File.Exists(s)) {
                                        AjouteDebug("file doesn't exist");
                                        li.Add(mi);
                                    }
                                } else {
                                    if (!System.IO.Directory.Exists(s)) {
                                        AjouteDebug("directory doesn't exist");
                                        li.Add(mi);
                                    }
                                }
                            }
                        }
                    }
                } catch { }
            }
            if (mil != null && mil.Count > 0) {
                foreach (KeyValuePair<int, MediaItems> mis in mil) {
                    try {
                        MediaItems mi = mis.Value;
                        if (regardeSiDoitTester(mil, mi.compteur, level) && (mi.name == null || mi.name == "")) {
                            AjouteDebug("fiche sans nom pour id=" + mi.compteur + " titre=" + mi.title);
                            li.Add(mi);
                        }
                    } catch (Exception ex) {
                        if (ex.Message != null) {
                            AjouteDebug("construitMILS: " + ex.Message);
                        }
                    }
                }
            }
            if (li.Count > 0) {
                for (int i = 0; i < li.Count; i++) {
                    try {
                        mediasNumber++;
                        MediaItems mi = li[i];
                        string s = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                        AjouteDebug("delete mediaItem for file " + s + "(media file is not present)");
                        // mediasNumber above 0 makes updateMediaItemLibraries send its final
                        // change notice.
                        TVT.tvtEVW.MediaItemsDelete(mi.compteur, mi.dirType, 0, "delete mediaItem for file " + s + "(media file is not present)");
                    } catch (Exception ex) {
                        if (ex.Message != null) {
                            AjouteDebug("testeSiDoitVirerMediaItems: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the record id for directory path name, matched case-insensitively through mils.
        /// A known directory is marked seen. An unknown one is created under level as a directory
        /// (dirType 1) named after the last path segment, and added to both mil and mils. Returns 0
        /// on exception.
        /// </summary>
        private int chercheMediaItemsTraiteDir(Dictionary<string, MediaItems> mils, Dictionary<int, MediaItems> mil, string name, int type, int level) {
            int ID = 0;
            string nomdir = name.ToLower();
            try {
                if (mils.ContainsKey(nomdir)) // cherche dans la base
                {
                    MediaItems mi = mils[nomdir];
                    ID = mi.compteur; //stocke id
                    mi.tempBool = true;
                    mi.mustUpdate = false;
                } else // else sinon cree un media item
                {
                    AjouteDebug("create directory: " + name);
                    // Example: "D:\t\videos\A\New" gives a record named "New".
                    string n1 = name.Substring(name.LastIndexOf('\\') + 1);
                    MediaItems mi = TVT.tvtEVW.createMediaItems(level, type, 1, TVT.myCompanyID, "", n1, 0, 0, "");
                    mil.Add(mi.compteur, mi);
                    mediasNumber++;

                    if (mi != null) {
                        mi.mustUpdate = false;
                        mi.tempBool = true;
                        ID = mi.compteur;  //stocke id
                        mils.Add(nomdir, mi);
                    }
                }
            } catch (Exception ex) {
                if (ex.Message != null) {
                    AjouteDebug("chercheMediaItemsTraiteDir error: " + ex.Message);
                }
            }
            return ID;
        }

        /// <summary>
        /// Looks for temp\extension.txt beside name and then in each parent folder, and uses the
        /// first one found. Example: for "D:\v\a\f.mkv" it checks "D:\v\a\temp\extension.txt", then
        /// "D:\v\temp\extension.txt", and so on upward. Only the first line is read and split on
        /// commas without trimming, so entries such as "mkv,avi" must be lowercase, without dots
        /// and without spaces to match. Returns null when no file or an empty line is found.
        /// </summary>
        public List<string> getListeExtensionsAutorisees(string name) {
            List<string> res = null;
            try {
                bool trouve = false;
                string dest2 = "";
                while (!trouve && name != "" && name != null) {
                    if (!name.Contains(@"\")) {
                        break;
                    }
                    dest2 = System.IO.Path.GetDirectoryName(name) + @"\temp\extension.txt";
                    if (System.IO.File.Exists(dest2)) {
                        trouve = true;
                        break;
                    }
                    name = System.IO.Path.GetDirectoryName(name);
                }
                if (trouve) {
                    trouve = false;
                    System.IO.StreamReader s2 = new System.IO.StreamReader(dest2);
                    dest2 = s2.ReadLine();
                    s2.Close();
                    if (dest2 != null && dest2 != "") {
                        res = dest2.Split(',').ToList();
                    }
                }
            } catch (Exception ex) {
                AjouteDebug("getListeExtensionsAutorisees:" + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Only type 1 is filtered; other types always pass. Without an extension list every file
        /// passes. With a list, xml, png, jpg and mp4 still pass, and any other extension must
        /// appear in the list. Example: the list "mkv,avi" rejects "clip.MOV" as "mov". Exceptions
        /// count as allowed.
        /// </summary>
        public bool regardeSiExtensionAutorisee(string name, int type) {
            try {
                if (type != 1) return true;
                string oname = name.ToLower();
                List<string> ls = getListeExtensionsAutorisees(oname);

                if (ls != null && ls.Count > 0) {
                    bool trouve = false;
                    string ext = System.IO.Path.GetExtension(oname);
                    if (ext.StartsWith(".")) ext = ext.Substring(1);
                    ext = ext.ToLower();
                    if (ext == "xml") return true;
                    if (ext == "png") return true;
                    if (ext == "jpg") return true;
                    if (ext == "mp4") return true;
                    for (int i = 0; i < ls.Count; i++) {
                        if (ls[i] == ext) {
                            trouve = true;
                        }
                    }
                    if (!trouve) {
                        AjouteDebug(name + " has a bad extension (not in the list)!!");
                        return false;
                    }
                }
            } catch (Exception ex) {
                if (ex.Message != null)
                    AjouteDebug("regardeSiExtensionAutorisee error:" + ex.Message);
            }
            return true;
        }


        /// <summary>
        /// Duration sidecar path: "D:\v\clip.mp4" gives "D:\v\temp\clip_mp4.txt". The temp folder
        /// is created first; the \toto suffix makes creeTousDirectory create temp itself. name
        /// needs a backslash and a dot, otherwise Substring throws.
        /// </summary>
        private string getVideoDurationTempName(string name) {
            string temp = "";
            int p = name.LastIndexOf('\\');
            string temp1 = name.Substring(0, p);
            temp1 += @"\temp";
            creeTousDirectory(temp1 + @"\toto");
            temp = temp1 + @"\" + name.Substring(p + 1);
            p = temp.LastIndexOf('.');
            temp = temp.Substring(0, p) + "_" + temp.Substring(p + 1) + ".txt";
            return temp;
        }

        // design : methode getDesignDuration (sans la lourdeur d'afficher les pages!)

        private int getDesignDuration(string name, bool mode) {
            // Returns a design's duration as the sum over its entries and caches it in the
            // duration sidecar. Unless mode is true, a sidecar whose LastWriteTime equals the
            // design's is read and returned. Otherwise each non-null PageTELREVEX adds dureePage,
            // or myTempsf × 1000 when dureePage is 0; for example myTempsf 5 plus dureePage 7000
            // sum to 12000. The local error hides the field, so load errors are only logged.
            string error = null;
            int ndur = 0;
            int durat = 0;

            string dest2 = "";
            try {
                dest2 = getVideoDurationTempName(name);

                // Exact timestamp equality is required here. A non-numeric cached value throws to
                // the catch, and the method then writes and returns 0.
                if (!mode && TVT.isFileExist(dest2)) {
                    System.IO.FileInfo fi1 = new System.IO.FileInfo(name);
                    System.IO.FileInfo fi2 = new System.IO.FileInfo(dest2);
                    if (fi2.LastWriteTime == fi1.LastWriteTime) // si version identiques
                    {
                        System.IO.StreamReader s2 = new System.IO.StreamReader(dest2);
                        error = s2.ReadToEnd();
                        s2.Close();
                        s2.Dispose();
                        durat = Int32.Parse(error);
                        return durat;
                    }
                }

                Design emi0 = TVToolsCode.chargeEmission(name, ref error);

                if (error == null && emi0 != null && emi0.lp != null) {
                    for (int i = 0; i < emi0.lp.Count; i++) {
                        PageTELREVEX r = emi0.lp[i];
                        if (r != null) {
                            if (r.dureePage == 0) {
                                durat += (r.myTempsf * 1000);
                            } else {
                                durat += r.dureePage;
                            }
                        }
                    }
                }
                if (error != null) {
                    AjouteDebug("getDesignDuration error for " + name + ". Error:" + error);
                }
            } catch (Exception ex) {
                AjouteDebug("getDesignDuration catch error: " + ex.Message);
            }
            try {
                System.IO.StreamWriter s2 = System.IO.File.CreateText(dest2);
                s2.Write(durat.ToString());
                s2.Close();
                s2.Dispose();
                System.IO.FileInfo fi1 = new System.IO.FileInfo(name);
                System.IO.FileInfo fi2 = new System.IO.FileInfo(dest2);
                // Stamping the sidecar with the design's time is what lets the check above, and
                // the minute-level check in chercheMediaItemsTraiteFile, accept it as current. The
                // sidecar is written even after a load error, holding 0.
                fi2.LastWriteTime = fi1.LastWriteTime;
            }
            catch {
            }
            ndur = durat;
            return ndur;
        }

        // video : methode getVideoThumbnail

        public string getVideoThumbnailName(string name) {
            // Thumbnail path for name, without creating any folder: "D:\v\clip.mp4" gives
            // "D:\v\temp\clip_mp4.jpg" and a bare "clip.mp4" gives "temp\clip_mp4.jpg". If name
            // has no dot, the exception leaves name1 as built so far, for example "D:\v\temp\clip"
            // with no suffix.
            if (name == null || name == "") return "";
            string temp = "";
            string name1 = "";
            try {
                int p = name.LastIndexOf('\\');
                if (p != -1) {
                    temp = name.Substring(0, p);
                    temp += @"\temp";
                    name1 = temp + @"\" + name.Substring(p + 1);
                    p = name1.LastIndexOf('.');
                    name1 = name1.Substring(0, p) + "_" + name1.Substring(p + 1) + ".jpg";
                }
                else {
                    name1 = @"temp\" + name;
                    p = name1.LastIndexOf('.');
                    name1 = name1.Substring(0, p) + "_" + name1.Substring(p + 1) + ".jpg";
                }
            } catch {
            }
            return name1;
        }

        /// <summary>
        /// Same "&lt;dir&gt;\temp\&lt;base&gt;_&lt;ext&gt;.jpg" path as getVideoThumbnailName, but
        /// it creates the temp folder and throws when name has no backslash or dot.
        /// </summary>
        private string getVignetteTempName(string name) {
            string temp = "";
            int p = name.LastIndexOf('\\');
            string temp1 = name.Substring(0, p);
            temp1 += @"\temp";
            creeTousDirectory(temp1 + @"\toto");
            temp = temp1 + @"\" + name.Substring(p + 1);
            p = temp.LastIndexOf('.');
            temp = temp.Substring(0, p) + "_" + temp.Substring(p + 1) + ".jpg";
            return temp;
        }

        /// <summary>
        /// Value of the first item whose name matches exactly (case-sensitive), or "" when conf,
        /// its list or the item is missing.
        /// </summary>
        public string getTVTConfig2Parameter(TVTConfig2 conf, string name) {
            if (conf != null && conf.items != null && conf.items.Count > 0) {
                for (int i = 0; i < conf.items.Count; i++) {
                    if (conf.items[i].name == name) return conf.items[i].val;
                }
            }
            return "";
        }

        /// <summary>
        /// Reads a whole text file whose location depends on type: 2 under TVToolsLocalDirectory, 1
        /// under TVToolsDir\videos, any other value under TVToolsDir. encodingMode 1 passes UTF-8
        /// explicitly; other values use the StreamReader default. A missing file or any error is
        /// logged and gives "", the same as an empty file.
        /// </summary>
        public string loadFile(string name, int type, bool interactif, int encodingMode) {
            try {
                string filename;
                switch (type) {
                    case 2:
                        filename = TVT.TVToolsLocalDirectory + "\\" + name;
                        break;
                    case 1:
                        filename = TVT.TVToolsDir + "\\videos\\" + name;
                        break;
                    default:
                        filename = TVT.TVToolsDir + "\\" + name;
                        break;
                }
                if (System.IO.File.Exists(filename)) {
                    switch (encodingMode) {
                        case 1:
                            {
                                System.IO.StreamReader sr = new System.IO.StreamReader(filename, System.Text.Encoding.UTF8);
                                string text = sr.ReadToEnd();
                                sr.Close();
                                sr.Dispose();
                                return text;
                            }
                    }
                    {
                        System.IO.StreamReader sr = new System.IO.StreamReader(filename);
                        string text = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();
                        return text;
                    }
                } else {
                    AjouteDebug("loadFile error: file doesn't exist! " + filename);
                }
            } catch (Exception ex) {
                if (ex.Message != null) AjouteDebug("loadFile for " + name + " error:" + ex.Message);
            }
            return "";
        }

        public bool saveFile(string name, int type, string content, int modeUTF8) {
            string filename = "";
            try {
                switch (type) {
                    case 1: // on suppose ici que la partie VIDEOS est déjà présente.
                        filename = TVT.VideosDir + "\\" + name;
                        break;
                    case 2:
                        filename = TVT.tvt.tvto.bufSX[14] + "\\" + name;
                        break;
                    case 3:
                        filename = TVT.TVToolsLocalDirectory + "\\" + name;
                        break;
                    default:
                        filename = TVT.TVToolsDir + "\\" + name;
                        break;
                }

                TVT.creeTousDirectory(filename);
                switch (modeUTF8) {
                    case 1:
                        {
                            System.IO.StreamWriter s2 = System.IO.File.CreateText(filename);
                            s2.Write(content);
                            s2.Flush();
                            s2.Close();
                            s2.Dispose();
                            break;
                        }
                    default:
                        {
                            StreamWriter s2 = new StreamWriter(filename, false, System.Text.Encoding.Default);
                            s2.Write(content);
                            s2.Flush();
                            s2.Close();
                            s2.Dispose();
                            break;
                        }
                }
            } catch (Exception e) {
                if (e.Message != null) TVT.AjouteDebug("saveFile for " + filename + " type=" + type + " error:" + e.Message);
                return false;
            }
            return true;
        }

        public void CopyFileOnServer(string source, string dest, int mode) {
            try {
                String s, d;
                switch (mode) {
                    case 1:
                        s = TVT.TVToolsDir + "\\" + source;
                        d = TVT.TVToolsDir + "\\" + dest;
                        break;
                    case 2:
                        s = TVT.VideosDir + "\\" + source;
                        d = TVT.TVToolsLocalDirectory + "\\" + dest;
                        break;
                    default:
                        s = TVT.VideosDir + "\\" + source;
                        d = TVT.VideosDir + "\\" + dest;
                        break;

                }
                AjouteDebug("CopyFilesOnServer mode=" + mode + " s=" + s + " d=" + d);
                TVT.creeTousDirectory(d);
                if (System.IO.File.Exists(s)) {
                    System.IO.FileInfo fi = new System.IO.FileInfo(s);
                    DateTime dmod = fi.LastWriteTime;
                    System.IO.File.Copy(s, d, true);
                    fi = new System.IO.FileInfo(d);
                    fi.LastWriteTime = dmod;
                }
            } catch (Exception ex) {
                AjouteDebug("CopyFilesOnServer " + ex.Message.ToString());
            }
        }

        private bool chercheMediaItemsTraiteFile(Dictionary<string, MediaItems> mils, Dictionary<int, MediaItems> mil, string name, int type, int level, string root, bool doitJob, int idUser, bool doNotCreate = false) {
            bool created = false;
            string name0 = name.ToLower();

            if (!regardeSiExtensionAutorisee(name, type)) return false;
            try {
                bool series = false;
                string subtype = "url";
                bool doitVideoDuration = true;
                int newMediaItemDuration = 0;
                string dest2 = "";
                string lastChange = "";
                System.IO.FileInfo fi;
                string ext = System.IO.Path.GetExtension(name);
                if (type == 1 && ext.Equals(".xml", StringComparison.InvariantCultureIgnoreCase)) { // Awesomium file
                    series = true;
                    TVTAwesomiumParams conf = new TVTAwesomiumParams();
                    conf = conf.load(name);
                    if (conf != null) {
                        series = true;
                        if (conf.var1 == 1) {
                            subtype = "stream";
                        }
                        if (conf.var1 == 2) {
                            subtype = "kiss";
                        }
                        if (conf.var1 == 3) {
                            subtype = "question";
                        }
                        if (conf.var1 == 4) {
                            subtype = "cinema";
                        }
                        try {
                            newMediaItemDuration = Int32.Parse(conf.command4);
                        }
                        catch {

                        }
                        if (newMediaItemDuration == 0) newMediaItemDuration = 30;
                        newMediaItemDuration *= 1000; // to get ms
                        doitVideoDuration = false;
                        fi = new System.IO.FileInfo(name);
                        CultureInfo myFR = new CultureInfo("fr-FR");
                        lastChange = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm", myFR);
                    } else {
                        return false;
                    }

                }


                if (doitVideoDuration) {
                    fi = new System.IO.FileInfo(name);
                    CultureInfo myFR = new CultureInfo("fr-FR");
                    lastChange = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm", myFR);

                    dest2 = getVideoDurationTempName(name);
                    if (TVT.isFileExist(dest2)) {
                        System.IO.FileInfo fi1 = new System.IO.FileInfo(dest2);
                        var lastChange2 = fi1.LastWriteTime.ToString("yyyy-MM-dd HH:mm", myFR);

                        if (lastChange2 == lastChange) // si version identiques
                        {
                            System.IO.StreamReader s2 = new System.IO.StreamReader(dest2);
                            var name1 = s2.ReadToEnd();
                            s2.Close();
                            newMediaItemDuration = Int32.Parse(name1);
                            doitVideoDuration = false;
                        }
                    }
                }

                if (doitVideoDuration) {
                    switch (type) {
                        case 0:
                            newMediaItemDuration = getDesignDuration(name, false);
                            doitVideoDuration = false;
                            break;
                        case 4:
                            newMediaItemDuration = 30000;
                            doitVideoDuration = false;
                            break;
                        case 5:
                            newMediaItemDuration = 0;
                            doitVideoDuration = false;
                            break;
                    }
                }
                MediaItems mi = null;
                // cherche dans la base par son nom en minuscule                            
                if (mils.ContainsKey(name0)) {
                    mi = mils[name0];

                    if (!doitVideoDuration) {
                        if (mi.duration != newMediaItemDuration) {
                            if (mi.duration != 0 && newMediaItemDuration == 0) {
                                // pas de changement, si newDuration=0 et qu'il y a une duration!
                            } else {
                                mi.duration = newMediaItemDuration;
                                TVT.tvtEVW.updateModifsMediaItems(mi, 0);
                                mediasNumber++;
                            }
                        }
                    }
                    mi.tempBool = true;
                }
                else // sinon cree
                {
                    if (!doNotCreate) {
                        AjouteDebug("create file: " + name + " level=" + level + " directory=" + getFullName(mil, level));
                        created = true;
                        string n1 = name.Substring(name.LastIndexOf('\\') + 1);
                        mi = TVT.tvtEVW.createMediaItems(level, type, 0, TVT.myCompanyID, "", n1, newMediaItemDuration, 0, "");
                        mil.Add(mi.compteur, mi);
                        mediasNumber++;
                        if (mi != null) {
                            bool tryToUpdate = false;
                            // on regarde si c'est pas un fichier du type "ID140.mp4"
                            if (mi.name.StartsWith("ID")) {
                                string temp = mi.name.Substring(2);
                                int j = temp.LastIndexOf('.');
                                if (j != -1) {
                                    temp = temp.Substring(0, j);
                                    AjouteDebug("temp=" + temp);
                                    try {
                                        int truc = Int32.Parse(temp);
                                        if (truc >= 0) {
                                            MediaItems mi2 = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, truc);
                                            if (mi2 != null) {
                                                mi.title = mi2.title;
                                                mi.duration = mi2.duration;
                                                AjouteDebug("trouve mediaItem title=" + mi.title);
                                                tryToUpdate = true;
                                            }
                                        }
                                    }
                                    catch (Exception) {

                                    }
                                }
                            }
                            if (!valideNomDirectory(n1)) { // on doit renommer... c'est du au PDF!

                                mi.title = n1;
                                int n = n1.LastIndexOf('.');
                                n1 = "ID" + Convert.ToString(mi.compteur) + '.' + n1.Substring(n + 1);
                                mi.name = n1;
                                try {
                                    string dest = System.IO.Path.GetDirectoryName(name) + '\\' + n1;
                                    AjouteDebug("renomme " + name + " en " + dest);
                                    System.IO.File.Move(name, dest);
                                    name = dest;
                                    name0 = name.ToLower();
                                }
                                catch (Exception ex) {
                                    AjouteDebug("chercheMediaItemsTraiteFile rename error=" + ex.Message);
                                }
                                tryToUpdate = true;
                            }
                            if (series) {
                                mi.subtype = subtype;
                                tryToUpdate = true;
                            }
                            if (tryToUpdate) {
                                TVT.tvtEVW.updateModifsMediaItems(mi, 0);
                            }
                            mi.tempBool = true;
                            mils.Add(name0, mi);
                            if (mi.type == 1) {
                                updateLastModifyDateForDirectory(mil, mi, DateTime.Now, false);
                            }
                        }
                    } else {
                        AjouteDebug("doNotCreate file: " + name + " level=" + level + " directory=" + getFullName(mil, level));
                    }
                }

                if (mi != null && type == 5) {
                    string name1 = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                    string temp = loadFile(getFullName(mil, mi.compteur), 0, true, 0);
                    AjouteDebug("chercheMediaItemsTraiteFile database:" + name1);
                    if (temp != null && temp != "") {
                        if (temp.Contains("<TVTWayF")) {
                        } else {
                            AjouteDebug("chercheMediaItemsTraiteFile P1");
                            myXML mx = new myXML();
                            mx = mx.loadMyXMLFromString(temp);
                            if (mx != null) {
                                AjouteDebug("chercheMediaItemsTraiteFile P2");
                                if (mx.previewThumbnailID != 0) {
                                    AjouteDebug("chercheMediaItemsTraiteFile P3");
                                    string tI = getFullName(mil, mx.previewThumbnailID);
                                    string tI1 = getVideoThumbnailName(tI);
                                    string dest3 = getFullName(mil, mi.compteur);
                                    dest3 = getVideoThumbnailName(dest3);
                                    AjouteDebug("chercheMediaItemsTraiteFile thumb=" + tI1 + " dest=" + dest3);
                                    CopyFileOnServer(tI1, dest3, 1);
                                }
                            }
                        }
                    }
                }
                if (type == 1 && mi != null && !series) {
                    if (ext.Equals(".zip", StringComparison.InvariantCultureIgnoreCase) ||
                         ext.Equals(".7z", StringComparison.InvariantCultureIgnoreCase)) {
                        doitJob = false;
                    } else {
                        dest2 = getVignetteTempName(name);
                        if (TVT.isFileExist(dest2)) {
                            fi = new System.IO.FileInfo(dest2);
                            if (fi.Length == 0) { // bug qi peut arriver 
                                doitJob = true;
                            } else {

                                CultureInfo myFR = new CultureInfo("fr-FR");
                                var lastChange2 = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm", myFR);
                                if (lastChange2 == lastChange) {
                                    doitJob = false;
                                }
                            }
                        } else {
                            doitJob = true;
                        }
                    }
                    if (doitJob) {

                        string name1 = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                        updateThumbnail(mi, name1, idUser);
                    }
                }
            } catch (Exception ex) {
                if (ex.Message != null) {
                    AjouteDebug("chercheMediaItemsTraiteFile error: " + ex.Message);
                }
            }
            return created;
        }

        private bool updateElements(Dictionary<string, MediaItems> mils, Dictionary<int, MediaItems> mil, string dir, int type, int level/* level du repertoire examiné*/, bool top, string root, bool doitJob, int idUser, bool doNotCreate = false) {
            bool updateEls = false;

            try {
                int ND2;
                if (top) ND2 = level;
                else ND2 = chercheMediaItemsTraiteDir(mils, mil, dir, type, level); // cherche le niveau du dir, si pas le cree
                if (ND2 != 0) {
                    // regardde si doNotCreate
                    if (!doNotCreate) {
                        string doNotCreate1 = dir.TrimEnd('\\') + @"\temp\doNotCreate.txt";
                        if (System.IO.File.Exists(doNotCreate1)) {
                            AjouteDebug("updateElements doNotCreate found in " + doNotCreate1);
                            doNotCreate = true;
                        }
                    }
                    // teste liste des dir
                    foreach (string sdir in System.IO.Directory.GetDirectories(dir)) {
                        string sdirs = sdir.Substring(sdir.LastIndexOf('\\') + 1);
                        bool yo = true;
                        if (sdirs.Equals("temp", StringComparison.InvariantCultureIgnoreCase)) yo = false;
                        if (sdirs.Equals("IDs", StringComparison.InvariantCultureIgnoreCase)) yo = false;
                        if (sdirs.Equals("RECYCLER", StringComparison.InvariantCultureIgnoreCase)) yo = false;

                        if (yo) updateElements(mils, mil, sdir, type, ND2, false, root, doitJob, 0, doNotCreate);
                    }
                    // teste liste des fichiers
                    foreach (string item in System.IO.Directory.GetFiles(dir)) {
                        bool truc = true;
                        string sitem = item.Substring(item.LastIndexOf('\\') + 1);
                        if (sitem.Equals("thumbs.db", StringComparison.InvariantCultureIgnoreCase)) {
                            deleteFile(item);
                            truc = false;
                        }
                        if (sitem.Equals("desktop.ini", StringComparison.InvariantCultureIgnoreCase)) {
                            deleteFile(item);
                            truc = false;
                        }
                        if (sitem.Contains(".hdr.")) // suppression éventuelle des fichiers hdr. qui etaient en fait des fichiers PRM mis à jour au bon format, mais laissés par erreur dans le dossier
                        {
                            deleteFile(item);
                            truc = false;
                        }
                        if (sitem.Equals(".DS_Store", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".index", StringComparison.InvariantCultureIgnoreCase)) truc = false;


                        sitem = System.IO.Path.GetExtension(item);
                        if (sitem.Equals(".DS_Store", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.StartsWith(".cos", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".index", StringComparison.InvariantCultureIgnoreCase)) truc = false;

                        if (sitem.Equals(".txt", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".idx", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".srt", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".cdg", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".sub", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".utf", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".ass", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".ssa", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".aqt", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".jss", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".psb", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".rt", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".smi", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".smil", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".usf", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".dks", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".pjs", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".mpl2", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                        if (sitem.Equals(".mks", StringComparison.InvariantCultureIgnoreCase)) truc = false;

                        sitem = System.IO.Path.GetFileNameWithoutExtension(item);
                        if (sitem.StartsWith("~")) truc = false;
                        sitem = System.IO.Path.GetExtension(item);
                        switch (type) {
                            case 0:
                                if (!sitem.Equals(".emi", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                                break;
                            case 3:
                                if (sitem.Equals(".emi", StringComparison.InvariantCultureIgnoreCase) || sitem.Equals(".xml", StringComparison.InvariantCultureIgnoreCase)) truc = true;
                                else truc = false;
                                break;
                            case 4:
                            case 5:
                            case 6:
                                if (!sitem.Equals(".xml", StringComparison.InvariantCultureIgnoreCase)) truc = false;
                                break;
                        }

                        if (truc) {
                            bool updateEls1 = chercheMediaItemsTraiteFile(mils, mil, item, type, ND2, root, doitJob, idUser, doNotCreate);
                            if (updateEls1) updateEls = true;
                        }
                    }
                }
            } catch (Exception ex) {
                if (ex.Message != null) {
                    AjouteDebug("catch error1: " + ex.Message);
                }
            }
            return updateEls;
        }

        #region copy to DataBase

        public bool pasteMediaItemLibraries(MediaItems sourceMi, MediaItems destMi, TVTUser myTVTUser) {
            List<MediaItems> mitl = TVT.tvtEVW.getMediaItemFromLevelSQL(TVT.myCompanyID, sourceMi.compteur, null, "", false, "");
            if (mitl != null && mitl.Count > 0) {
                for (int i = 0; i < mitl.Count; i++) {
                    if (mitl[i].dirType == 1) {
                        MediaItems mi2 = TVT.tvtEVW.createMediaItems(destMi.compteur, sourceMi.type, 1, TVT.selectedCompaniesLevel, mitl[i].title, mitl[i].name, mitl[i].duration, 0, "");
                        mi2.CopyMediaItems(mitl[i]);
                        TVT.tvtEVW.updateModifsMediaItems(mi2, myTVTUser.Compteur);
                        pasteMediaItemLibraries(mitl[i], mi2, myTVTUser);
                    } else {
                        MediaItems mi2 = TVT.tvtEVW.createMediaItems(destMi.compteur, sourceMi.type, 0, TVT.selectedCompaniesLevel, mitl[i].title, mitl[i].name, mitl[i].duration, 0, "");
                        mi2.CopyMediaItems(mitl[i]);
                        if (sourceMi.type == 5 && mitl[i].name.ToLower() != "masterdb.xml") { // copie également les tvtmediadatabases
                            List<TVTMediasDatabase> tl = TVT.tvtEVW.getTVTMediasDatabases2SQL(0, mitl[i].compteur, 3);
                            if (tl != null && tl.Count > 0) {
                                TVT.tvtEVW.createTVTMediasDatabases2SQL(tl[0].mediaId, mi2.compteur, false);
                            }
                        }
                        TVT.tvtEVW.updateModifsMediaItems(mi2, myTVTUser.Compteur);
                    }
                }
            }
            return true;
        }
        #endregion
        #region delete
        public bool deleteMediaItemLibraries(MediaItems sourceMi, TVTUser myTVTUser) {
            List<MediaItems> mitl = TVT.tvtEVW.getMediaItemFromLevelSQL(TVT.myCompanyID, sourceMi.compteur, null, "", false, "");
            if (mitl != null && mitl.Count > 0) {
                for (int i = 0; i < mitl.Count; i++) {
                    if (mitl[i].dirType == 1) {
                        deleteMediaItemLibraries(mitl[i], myTVTUser);
                    } else {
                        if (sourceMi.type == 5 && mitl[i].name.ToLower() != "masterdb.xml") {
                            AjouteDebug("deleteMediaItemLibraries P1 mil[i].name=" + mitl[i].name);
                            List<TVTMediasDatabase> tl = TVT.tvtEVW.getTVTMediasDatabases2SQL(0, mitl[i].compteur, 3);
                            if (tl != null && tl.Count > 0) {
                                AjouteDebug("deleteMediaItemLibraries P2 found");
                                TVT.tvtEVW.TVTMediasDatabase2DeleteSQL(0, 3, mitl[i].compteur);
                            }
                        }
                    }
                }
            }
            return true;
        }
        #endregion
        public int createMediaItemsDirectory(int level, int type, string newFilename, bool updateListe) {
            int compteur = chercheMediaItemsDirectory(level, type, 1, newFilename);
            if (compteur != 0)
                return compteur;
            MediaItems mi = createMediaItems(level, type, 1, TVT.selectedCompaniesLevel, "", newFilename, 0, updateListe, "", "");
            if (mi != null) {
                compteur = mi.compteur;
            }
            return compteur;
        }

        private static int headMedia = 0;
        private static int headDesign = 0;
        private static int headCommand = 0;
        private static int headPage = 0;
        private static int headDatabase = 0;
        private static int headTemplate = 0;
        private static int Mode = 0;
        private static bool doitVirer = false;

        private static int mediasNumber = 0;

        #region File Video
        public void deleteVideoFile(string s, int id) {
            try {
                AjouteDebug("deleteVideoFile: " + s);
                deleteFileMainFile(s);
                string t = System.IO.Path.GetDirectoryName(s);
                string u = System.IO.Path.GetFileNameWithoutExtension(s);
                string v = System.IO.Path.GetExtension(s);
                v = v.TrimStart('.');

                string temp1 = t + @"\temp\" + u + "_" + v + ".jpg";

                string temp3 = t + @"\IDs\" + id;

                string temp4 = t + @"\temp\" + u + "_" + v + "_orig.jpg";
                string temp5 = t + @"\temp\" + u + "_" + v + ".wmv";
                string temp6 = t + @"\temp\" + u + "_" + v + ".mp4";
                string temp7 = t + @"\temp\" + u + "_" + v + ".txt";

                string temp8 = t + @"\temp\" + u + "_md5.txt";
                string temp9 = t + @"\temp\" + u + ".txt";
                string tempa = t + @"\temp\" + u + "_pdfprop.txt";
                string tempb = t + @"\temp\" + u + "_" + v + "_encrypted.txt";

                string tempc = t + @"\temp\" + u + "_original." + v;

                deleteFile(temp1);
                deleteFile(temp4);
                deleteFile(temp5);
                deleteFile(temp6);
                deleteFile(temp7);
                deleteFile(temp9);
                deleteFile(tempa);
                deleteFile(tempb);
                deleteFile(temp8);
                deleteFile(tempc);

                try {
                    System.IO.Directory.Delete(temp3, true);
                }
                catch {
                }

                AjouteDebug("fin de deleteVideoFile");
            } catch {
            }
        }

        public void deleteFileMainFile(string s) {
            try {
                System.IO.File.Delete(s);
            }
            catch (Exception ex) {
                AjouteDebug("deleteFile Exception! " + s + ": " + ex.Message);
                try {
                    GeneralParams gp = new GeneralParams();
                    gp.command1 = s;
                    CultureInfo myFR = new CultureInfo("fr-FR");
                    Guid guid = Guid.NewGuid();
                    string guid1 = guid.ToString();
                    int n = guid1.LastIndexOf('-');
                    if (n != -1) {
                        guid1 = guid1.Substring(n + 1);
                    }
                    string temp1 = "_" + System.DateTime.Now.ToString("yyMMddHHmmss", myFR) + "_" + guid1 + ".xml";
                    string dest3 = TVT.TVToolsLocalDirectory + @"\prive\dotNET\TVTSchedulerScanner\FilesToDelete\config" + temp1 + ".xml";
                    creeTousDirectory(dest3);
                    gp.write(dest3);
                }
                catch {
                }
            }
        }

        public void deleteFile(string s) {
            try {
                System.IO.File.Delete(s);
            }
            catch (Exception) {
            }
        }

        #endregion
        #region MIS

        public string getImageName(string name, int type, int mode) {
            string res = null; // en fonction du type, on génère un nom de fichier !
            try {
                switch (type) {
                    case 0:
                        int p = name.LastIndexOf('\\');
                        if (p != -1) {
                            string tempdir = name.Substring(0, p);
                            string mediaIDName = name.Substring(p + 1);
                            p = mediaIDName.LastIndexOf('.');
                            if (p != -1) {
                                mediaIDName = mediaIDName.Substring(0, p);
                                if (mode == 0)
                                    res = tempdir + @"\temp\" + mediaIDName + "_vign\\1.png";
                                else
                                    res = tempdir + @"\temp\" + mediaIDName + "_vign\\";
                            }
                        }
                        break;
                    case 1:
                        int t = name.LastIndexOf('\\');
                        if (t != -1) {
                            string u = name.Substring(0, t);
                            u = u + @"\temp\" + name.Substring(t + 1);
                            t = u.LastIndexOf('.');
                            if (t != -1) {
                                res = u.Substring(0, t) + "_" + u.Substring(t + 1) + ".jpg";
                            }
                        }
                        break;
                    case 2:
                    case 5:
                        res = @"vignetteGroupe.png";
                        break;
                    case 4:
                        int pos = name.LastIndexOf('\\');
                        if (pos != -1) {
                            string mediaIDName = name.Substring(0, pos);
                            string filename = name.Substring(pos + 1);
                            pos = filename.LastIndexOf('.');
                            if (pos != -1) {
                                filename = filename.Substring(0, pos);
                                res = mediaIDName + @"\temp\" + filename + ".png";
                            }
                        }
                        break;
                }
            } catch (Exception ex) {
                TVT.AjouteDebug("getImageName for name:" + name + " error: " + ex.Message.ToString());
            }
            return res;
        }

        internal string getFullMediaItemName1(int dirID, string file) {
            String res = "";
            AjouteDebug("getMediasFromUser1 dirID=" + dirID + " file =" + file);
            MediaItems mi = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, dirID);
            if (mi == null) {
                TVT.AjouteDebug("getFullMediaItemName1 mi=null! for file=" + file);
            } else {
                bool pasfini = true;

                if (mi.dirType == 1 &&
                    mi.level == 0) {
                    pasfini = false;
                    res = file;
                }
                if (pasfini) {
                    if (mi.name != "") {
                        res = mi.name + "\\" + file;
                    } else {
                        res = file;
                    }
                }

                if (mi.level != 0 && mi.level != dirID) {
                    res = getFullMediaItemName1(mi.level, res);
                }
            }
            return res;
        }

        public bool MediaItemsMove(string MediasDir, MediaItems mi, int newLevel, int userId) {
            bool res = true;
            try {
                string temp1; // SourceFile
                string temp2; // DestinationFile
                string src1, dest1; // thumbnail
                string src3, dest3, src2, dest2, src4, dest4; // duration, IDS, dat
                string src5, dest5; // fichier wmv/mp4
                int metLevel;
                switch (mi.type) {
                    case 1:
                        temp1 = getFullMediaItemName1(mi.compteur, "");
                        TVT.AjouteDebug("MediaItemsMove source1=" + temp1);
                        temp1 = temp1.TrimEnd('\\');

                        if (temp1 != "")
                            temp1 = MediasDir + @"\videos\" + temp1;
                        TVT.AjouteDebug("MediaItemsMove source=" + temp1);
                        src1 = getImageName(temp1, mi.type, 0);
                        src2 = src1.Replace(".jpg", ".txt");
                        src3 = src1.Replace(".jpg", "_orig.jpg");
                        TVT.AjouteDebug("MediaItemsMove source=" + temp1 + " vign=" + src1);
                        string ext = ".mp4";
                        if (TVT.tvt.tvto.bufSX[3] != "")
                            ext = TVT.tvt.tvto.bufSX[3];
                        src4 = src1.Replace(".jpg", ext);
                        src5 = System.IO.Path.GetDirectoryName(temp1) + @"\IDs\" + mi.compteur.ToString();
                        metLevel = mi.level;
                        mi.level = newLevel;
                        TVT.tvtEVW.updateLevelMediaItems(mi.compteur, mi.level);
                        temp2 = getFullMediaItemName1(mi.compteur, "");
                        temp2 = temp2.TrimEnd('\\');
                        if (temp2 != "")
                            temp2 = MediasDir + @"\videos\" + temp2;
                        dest1 = getImageName(temp2, mi.type, 0);
                        dest2 = dest1.Replace(".jpg", ".txt");
                        dest3 = dest1.Replace(".jpg", "_orig.jpg");
                        dest4 = dest1.Replace(".jpg", ext);
                        dest5 = System.IO.Path.GetDirectoryName(temp2) + @"\IDs\" + mi.compteur.ToString();
                        TVT.AjouteDebug("MediaItemsMove sourceWMV=" + src4 + " destWMV=" + dest4);
                        res = TVT.moveMediaItems(src4, dest4);
                        if (!res) {
                            mi.level = metLevel;
                        } else {
                            TVT.AjouteDebug("MediaItemsMove sourceDuration=" + src2 + " destDuration=" + dest2);
                            res = TVT.moveMediaItems(src2, dest2);
                            if (!res) {
                                mi.level = metLevel; // si pas bon on défait la modification
                            } else {
                                TVT.AjouteDebug("MediaItemsMove sourceVign=" + src1 + " destVign=" + dest1);
                                res = TVT.moveMediaItems(src1, dest1);
                                if (!res) {
                                    mi.level = metLevel; // si pas bon on défait la modification
                                } else {
                                    TVT.AjouteDebug("MediaItemsMove sourceIDs=" + src5 + " destIDs=" + dest5);
                                    res = TVT.moveDirectoryMediaItems(src5, dest5);
                                    if (!res) {
                                        mi.level = metLevel;
                                    } else {
                                        TVT.AjouteDebug("MediaItemsMove sourceorig=" + src3 + " destorig=" + dest3);
                                        TVT.moveMediaItems(src3, dest3);
                                        res = TVT.moveMediaItems(temp1, temp2);
                                        TVT.tvtEVW.addUserLogSQL(userId, mi.compteur, 18, "move from " + temp1 + " to " + temp2, "");
                                        if (!res) {
                                            mi.level = metLevel;
                                        }
                                        else {
                                            TVT.AjouteDebug("MediaItemsMove all is OK");
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case 0:
                        temp1 = getFullMediaItemName1(mi.compteur, "");
                        temp1 = temp1.TrimEnd('\\');
                        if (temp1 != "")
                            temp1 = MediasDir + @"\designs\" + temp1;
                        src1 = getImageName(temp1, mi.type, 0);
                        // remonte de 2 niveaux pour le detail du temps
                        int pos = src1.LastIndexOf('\\');
                        if (pos != -1)
                        {
                            src1 = src1.Substring(0, pos);
                        }
                        pos = src1.LastIndexOf('\\');
                        if (pos != -1)
                        {
                            src1 = src1.Substring(0, pos);
                        }
                        pos = src1.LastIndexOf('_');
                        src2 = "";
                        if (pos != -1)
                        {
                            src2 = src1.Substring(0, pos) + "_emi.txt";
                        }
                        metLevel = mi.level;
                        mi.level = newLevel;
                        TVT.tvtEVW.updateLevelMediaItems(mi.compteur, mi.level);
                        temp2 = getFullMediaItemName1(mi.compteur, "");
                        temp2 = temp2.TrimEnd('\\');
                        if (temp2 != "")
                            temp2 = MediasDir + @"\designs\" + temp2;
                        dest1 = getImageName(temp2, mi.type, 0);
                        // remonte de 2 niveaux pour le detail du temps
                        pos = dest1.LastIndexOf('\\');
                        if (pos != -1)
                        {
                            dest1 = dest1.Substring(0, pos);
                        }
                        pos = dest1.LastIndexOf('\\');
                        if (pos != -1)
                        {
                            dest1 = dest1.Substring(0, pos);
                        }
                        pos = dest1.LastIndexOf('_');
                        dest2 = "";
                        if (pos != -1)
                        {
                            dest2 = dest1.Substring(0, pos) + "_emi.txt";
                        }

                        res = TVT.moveMediaItems(src2, dest2);
                        if (!res)
                        {
                            mi.level = metLevel; // si pas bon on défait la modification
                        }
                        else
                        {
                            res = TVT.moveDirectoryMediaItems(src1, dest1);
                            if (!res)
                            {
                                mi.level = metLevel;
                            }
                            else
                            {
                                res = TVT.moveMediaItems(temp1, temp2);
                                TVT.tvtEVW.addUserLogSQL(userId, mi.compteur, 18, "move from " + temp1 + " to " + temp2, "");
                                if (!res) {
                                    mi.level = metLevel;
                                }
                            }

                        }
                        break;
                    case 4:
                        temp1 = getFullMediaItemName1(mi.compteur, "");
                        temp1 = temp1.TrimEnd('\\');
                        if (temp1 != "")
                            temp1 = MediasDir + @"\templates\" + temp1;
                        src1 = getImageName(temp1, mi.type, 0);
                        metLevel = mi.level;
                        mi.level = newLevel;
                        TVT.tvtEVW.updateLevelMediaItems(mi.compteur, mi.level);
                        temp2 = getFullMediaItemName1(mi.compteur, "");
                        temp2 = temp2.TrimEnd('\\');
                        if (temp2 != "")
                            temp2 = MediasDir + @"\templates\" + temp2;
                        dest1 = getImageName(temp2, mi.type, 0);

                        res = TVT.moveMediaItems(src1, dest1);
                        if (!res) {
                            mi.level = metLevel; // si pas bon on défait la modification
                        }
                        else {
                            res = TVT.moveMediaItems(temp1, temp2);
                            if (!res) {
                                mi.level = metLevel;
                            }
                        }
                        break;
                }
                if (!res) {
                    TVT.AjouteDebug("MediaItemsMove RES=false!");
                    TVT.tvtEVW.updateLevelMediaItems(mi.compteur, mi.level);
                } else {
                    TVT.AjouteDebug("MediaItemsMove finChangementPourMediaItem!");
                    TVT.tvtEVW.finChangementPourMediaItem(0, 2, TVT.IDMachine, mi.compteur, 7, "DorvoMex");
                }
            } catch (Exception ex) {
                res = false;
                if (ex.Message != null) TVT.AjouteDebug("MediaItemsMove error:" + ex.Message);
            }
            return res;
        }

        public Dictionary<string, MediaItems> construitMILS(Dictionary<int, MediaItems> mil, int mode) {
            // en fonction du mode on va faire la recherche par rapport au type : 1=designs 2=media 3=commands 4=ppt 5 = templatesDB
            TVT.AjouteDebug("building MediaItems list");

            mediasNumber = 0;
            headMedia = 0; headDesign = 0; headCommand = 0; headPage = 0; headDatabase = 0; headTemplate = 0;

            if (mode == 8) mode = 2;

            Dictionary<string, MediaItems> mils1 = new Dictionary<string, MediaItems>();
            if (mil == null || mil.Count == 0) return null;
            foreach (KeyValuePair<int, MediaItems> mis in mil) {
                try {
                    MediaItems mi = mis.Value;
                    if (mode == 0 || mi.type == mode - 1) {
                        if (mi.name == "" || mi.name == null) {
                            if (mi.level == 0) // c'est un "head"
                            {
                                if (mi.type == 0 && headDesign == 0) headDesign = mi.compteur;
                                if (mi.type == 1 && headMedia == 0) headMedia = mi.compteur;
                                if (mi.type == 3 && headCommand == 0) headCommand = mi.compteur;
                                if (mi.type == 4 && headPage == 0) headPage = mi.compteur;
                                if (mi.type == 5 && headDatabase == 0) headDatabase = mi.compteur;
                                if (mi.type == 6 && headTemplate == 0) headTemplate = mi.compteur;
                                mi.tempBool = false;
                            } else {
                                mi.tempBool = true;
                            }
                        } else {
                            mi.tempBool = false;
                            if (mi.level != 0) {
                                // pour chaque mediaitem, construit son chemin!
                                string tempp = TVT.TVToolsDir + "\\" + getFullName(mil, mi.compteur);
                                tempp = tempp.ToLower();
                                if (!mils1.ContainsKey(tempp)) {
                                    mils1.Add(tempp, mi);
                                }
                            } else // cherche pour les headX
                            {
                                if (mi.type == 0 && headDesign == 0) headDesign = mi.compteur;
                                if (mi.type == 1 && headMedia == 0) headMedia = mi.compteur;
                                if (mi.type == 3 && headCommand == 0) headCommand = mi.compteur;
                                if (mi.type == 4 && headPage == 0) headPage = mi.compteur;
                                if (mi.type == 5 && headDatabase == 0) headDatabase = mi.compteur;
                                if (mi.type == 6 && headTemplate == 0) headTemplate = mi.compteur;
                            }
                        }
                    } else {
                        mi.tempBool = true;
                    }
                } catch (Exception ex) {
                    if (ex.Message != null) {
                        AjouteDebug("construitMILS: " + ex.Message);
                    }
                }
            }
            return mils1;
        } // fin construitMILS

        public static string getVignetteVideoTempName(string name) {
            string temp = "";
            int p = name.LastIndexOf('\\');
            string temp1 = name.Substring(0, p);
            temp1 += @"\temp";
            temp = temp1 + @"\" + name.Substring(p + 1);
            p = temp.LastIndexOf('.');
            temp = temp.Substring(0, p) + "_" + temp.Substring(p + 1) + ".jpg";
            return temp;
        }

        private string getVignetteVideoTempNameOriginalSize(string name) {
            string temp = "";
            int p = name.LastIndexOf('\\');
            string temp1 = name.Substring(0, p);
            temp1 += @"\temp";
            TVTCreateDirectory(temp1);
            temp = temp1 + @"\" + name.Substring(p + 1);
            p = temp.LastIndexOf('.');
            temp = temp.Substring(0, p) + "_" + temp.Substring(p + 1) + "_orig.jpg";
            return temp;
        }

        ///
        /// cherche la dimension maximale autorisé
        /// 
        public void findMaxWithAndHeight(int dirID, ref int w, ref int h) {
            if (dirID == 0) return;
            MediaItems mi = TVT.tvtEVW.getMediaItemSQL(dirID);
            if (mi != null && mi.dirType == 1) {
                // on regarde si sizex, sizey est là
                if (mi.sizex != 0 || mi.sizey != 0) {
                    w = mi.sizex;
                    h = mi.sizey;
                } else {
                    if (mi.Level != 0)
                        findMaxWithAndHeight(mi.level, ref w, ref h);
                }
            }
        }

        private bool gerePDF(string namePDF, string highdef) {
            try {
                int nbPages;
                int sizeMax1Page = 1920;

                using (PdfDocumentProcessor pdf = new PdfDocumentProcessor()) {
                    pdf.LoadDocument(namePDF, true);
                    nbPages = pdf.Document.Pages.Count();

                    var fi = new System.IO.FileInfo(namePDF);
                    var highdefB = pdf.CreateBitmap(1, sizeMax1Page);
                    highdefB.Save(highdef, System.Drawing.Imaging.ImageFormat.Jpeg);
                    highdefB.Dispose();
                    var fih = new System.IO.FileInfo(highdef);
                    fih.LastWriteTime = fi.LastWriteTime;

                    return true;
                }
            } catch (Exception ex) {
                AjouteDebug("cannot create page 1 for " + namePDF + " error:" + ex.Message);
            }
            return false;
        }

        public string getMimeFromFile(string filename) {
            if (!System.IO.File.Exists(filename))
                throw new System.IO.FileNotFoundException(filename + " not found");

            byte[] buffer = new byte[256];
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open)) {
                if (fs.Length >= 256)
                    fs.Read(buffer, 0, 256);
                else
                    fs.Read(buffer, 0, (int)fs.Length);
            }
            try {
                System.IntPtr mimetype;
                FindMimeFromData(IntPtr.Zero, null, buffer, 256, null, 0, out mimetype, 0);
                string mime = System.Runtime.InteropServices.Marshal.PtrToStringUni(mimetype);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(mimetype);
                return mime;
            } catch (Exception) {
                return "unknown/unknown";
            }
        }

        /// <summary>
        /// met à jour vignettes, dimensions, durée éventuellement
        /// </summary>    
        public bool updateThumbnail(MediaItems mi, string res, int idUser) {
            {

                string res1 = res;
                if (System.IO.Path.GetExtension(res) == ".pdf") {
                    string sss1 = getVignetteVideoTempNameOriginalSize(res);
                    if (gerePDF(res, sss1)) {
                        res1 = sss1;
                    }
                }

                string name = WindowsThumbnailProvider.getVignetteVideoTempName(res);
                creeTousDirectory(name);

                int a = 256;
                System.Drawing.Bitmap bm = WindowsThumbnailProvider.GetThumbnail(res1, a, a, ThumbnailOptions.None);
                AjouteDebug("createMediaItemAndBuildThumbnail P3=" + bm + " width=" + bm.Width + " height=" + bm.Height);
                try {
                    AjouteDebug("createMediaItemAndBuildThumbnail P4");

                    bm.Save(name, System.Drawing.Imaging.ImageFormat.Jpeg);
                    name = name.Replace(".jpg", ".png");
                    AjouteDebug("createMediaItemAndBuildThumbnail P5");
                    bm.Dispose();
                    AjouteDebug("createMediaItemAndBuildThumbnail P6");
                } catch (Exception exx) {
                    AjouteDebug("createMediaItemAndBuildThumbnail Exception error:" + exx.Message.ToString());
                }
                AjouteDebug("createMediaItemAndBuildThumbnail P9");


                tvtMediaInfos dateF = new tvtMediaInfos();
                AjouteDebug("createMediaItemAndBuildThumbnail P10");
                dateF.fillInfos(res);

                int duration = (int)dateF.mediaDuration;
                string ext1 = System.IO.Path.GetExtension(res);
                if (duration == 0) {
                    if (ext1 == ".mp4" || ext1 == ".mpg" || ext1 == ".mov" || ext1 == ".avi" || ext1 == ".wmv") {
                        AjouteDebug("cannot get duration for " + res + " return to old Method");
                        duration = getVideoDuration(res);
                    }
                }

                if (duration != 0) {
                    try {
                        string filename1 = System.IO.Path.GetFileName(res);
                        int n = filename1.LastIndexOf('.');
                        string dest2 = System.IO.Path.GetDirectoryName(res) + @"\temp\" + filename1.Substring(0, n) + "_" + filename1.Substring(n + 1) + ".txt";
                        System.IO.StreamWriter s2 = System.IO.File.CreateText(dest2);
                        s2.Write(duration.ToString());
                        s2.Close();
                        System.IO.FileInfo fi1 = new System.IO.FileInfo(res);
                        System.IO.FileInfo fi2 = new System.IO.FileInfo(dest2);
                        fi2.LastWriteTime = fi1.LastWriteTime;
                    }
                    catch {
                    }

                }


                mi.duration = duration;
                mi.sizex = (int)dateF.width;
                mi.sizey = (int)dateF.height;
                var ext = System.IO.Path.GetExtension(res);
                if (ext.ToLower() == ".png" || ext.ToLower() == ".jpg") {
                    // check maximum size (1920x1080)
                    // on récupère les dimensions dans la librairie autorisée
                    int maxWidth = 0, maxHeight = 0;
                    findMaxWithAndHeight(mi.level, ref maxWidth, ref maxHeight);
                    AjouteDebug("findMaxWithAndHeight:" + maxWidth + "x" + maxHeight);
                    string finale1 = System.IO.Path.GetDirectoryName(res) + @"\temp\" + System.IO.Path.GetFileNameWithoutExtension(res) + "_original" + System.IO.Path.GetExtension(res);

                    string mimeType = getMimeFromFile(res);
                    AjouteDebug("ext=" + ext + " mimeType=" + mimeType);
                    if (ext.ToLower() == ".jpg" && mimeType == "image/x-png") {
                        AjouteDebug("Progressive JPEG détecté!"); // on doit corriger sinon on ne peut pas transmettre sur prism et cela consomme du CPU!
                        bool needTranscode = false;
                        if (maxWidth != 0 && maxHeight != 0) {
                            if (mi.sizex > maxWidth || mi.sizey > maxHeight) { // image too big, reduce size!
                                needTranscode = true;
                                if (mi.sizex > maxWidth) {
                                    float ratio = ((float)mi.sizey) / ((float)mi.sizex);
                                    mi.sizex = maxWidth;
                                    mi.sizey = (int)(ratio * mi.sizex);
                                    if (mi.sizey > maxHeight) {
                                        mi.sizey = maxHeight;
                                        mi.sizex = (int)(mi.sizey / ratio);
                                    }
                                } else {
                                    float ratio = ((float)mi.sizex) / ((float)mi.sizey);
                                    mi.sizey = maxHeight;
                                    mi.sizex = (int)(ratio * mi.sizey);
                                    if (mi.sizex > maxWidth) {
                                        mi.sizex = maxWidth;
                                        mi.sizey = (int)(mi.sizex / ratio);
                                    }
                                }
                                if (mi.sizex == 1920 && (mi.sizey >= 1078 && mi.sizey <= 1082)) mi.sizey = 1080;
                                if (mi.sizey == 1920 && (mi.sizex >= 1078 && mi.sizex <= 1082)) mi.sizex = 1080;
                                if (mi.sizex == 3840 && (mi.sizey >= 2156 && mi.sizey <= 2164)) mi.sizey = 2160;
                                if (mi.sizey == 3840 && (mi.sizex >= 2156 && mi.sizex <= 2164)) mi.sizex = 2160;
                            }
                            AjouteDebug("Progressive JPEG transcode!");
                            System.IO.FileInfo fi = new System.IO.FileInfo(res);
                            if (System.IO.File.Exists(finale1)) {
                                try {
                                    System.IO.File.Delete(finale1);
                                }
                                catch {

                                }
                            }
                            System.IO.File.Move(res, finale1);
                            System.Drawing.Image image = System.Drawing.Image.FromFile(finale1);
                            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(mi.sizex, mi.sizey, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destImage)) {
                                g.DrawImage(image, new System.Drawing.Rectangle(0, 0, mi.sizex,
                                    mi.sizey));
                            }
                            image.Dispose();
                            destImage.Save(res, System.Drawing.Imaging.ImageFormat.Jpeg);
                            destImage.Dispose();
                            if (System.IO.File.Exists(res)) {
                                if (needTranscode) {
                                    dateF = new tvtMediaInfos();
                                    dateF.fillInfos(res);
                                    mi.sizex = (int)dateF.width;
                                    mi.sizey = (int)dateF.height;
                                }
                                AjouteDebug("Progressive JPEG transcode succeeded!");
                                System.IO.FileInfo fi2 = new System.IO.FileInfo(res);
                                fi2.LastWriteTime = fi.LastWriteTime;
                                try {
                                    System.IO.File.Delete(finale1);
                                }
                                catch {
                                }
                            } else {
                                AjouteDebug("Progressive JPEG transcode no success!");
                                System.IO.File.Move(finale1, res);
                                System.IO.FileInfo fi2 = new System.IO.FileInfo(res);
                                fi2.LastWriteTime = fi.LastWriteTime;
                            }
                        }
                    }

                    if (maxWidth != 0 && maxHeight != 0) {
                        AjouteDebug("createMediaItemAndBuildThumbnail findMaxWithAndHeight:" + maxWidth + "x" + maxHeight);
                        if (mi.sizex > maxWidth || mi.sizey > maxHeight) { // image too big, reduce size!
                            AjouteDebug("createMediaItemAndBuildThumbnail too big size: " + mi.sizex + "x" + mi.sizey + " for " + res);
                            if (mi.sizex > maxWidth) {
                                float ratio = ((float)mi.sizey) / ((float)mi.sizex);
                                mi.sizex = maxWidth;
                                mi.sizey = (int)(ratio * mi.sizex);
                                if (mi.sizey > maxHeight) {
                                    mi.sizey = maxHeight;
                                    mi.sizex = (int)(mi.sizey / ratio);
                                }
                            } else {
                                float ratio = ((float)mi.sizex) / ((float)mi.sizey);
                                mi.sizey = maxHeight;
                                mi.sizex = (int)(ratio * mi.sizey);
                                if (mi.sizex > maxWidth) {
                                    mi.sizex = maxWidth;
                                    mi.sizey = (int)(mi.sizex / ratio);
                                }
                            }
                            if (mi.sizex == 1920 && (mi.sizey >= 1078 && mi.sizey <= 1082)) mi.sizey = 1080;
                            if (mi.sizey == 1920 && (mi.sizex >= 1078 && mi.sizex <= 1082)) mi.sizex = 1080;
                            if (mi.sizex == 3840 && (mi.sizey >= 2156 && mi.sizey <= 2164)) mi.sizey = 2160;
                            if (mi.sizey == 3840 && (mi.sizex >= 2156 && mi.sizex <= 2164)) mi.sizex = 2160;
                            AjouteDebug("must reduce to " + mi.sizex + "x" + mi.sizey);
                            System.IO.FileInfo fi = new System.IO.FileInfo(res);
                            if (System.IO.File.Exists(finale1)) {
                                try {
                                    System.IO.File.Delete(finale1);
                                }
                                catch {

                                }
                            }
                            System.IO.File.Move(res, finale1);
                            tvtMediaInfos.ImageProcessing(finale1, res, mi.sizex, mi.sizey);
                            if (System.IO.File.Exists(res)) {
                                dateF = new tvtMediaInfos();
                                dateF.fillInfos(res);
                                mi.sizex = (int)dateF.width;
                                mi.sizey = (int)dateF.height;
                                AjouteDebug("succeeded to reduce to " + mi.sizex + "x" + mi.sizey);
                                System.IO.FileInfo fi2 = new System.IO.FileInfo(res);
                                fi2.LastWriteTime = fi.LastWriteTime;
                                try {
                                    System.IO.File.Delete(finale1);
                                }
                                catch {
                                }
                            } else {
                                System.IO.File.Move(finale1, res);
                                System.IO.FileInfo fi2 = new System.IO.FileInfo(res);
                                fi2.LastWriteTime = fi.LastWriteTime;
                            }
                        }
                    }

                }
                AjouteDebug("createMediaItemAndBuildThumbnail avant size=" + mi.sizex + "x" + mi.sizey);
                TVT.tvtEVW.updateModifsMediaItems(mi, idUser);
            }

            return true;
        }

        #endregion

        #region updateMedialibraries

        public bool updateMediaItemLibraries(int mode, bool doitvirer, TVTUser myTVTUser, int level, bool doitJob) {
            bool updateEls = false;
            Mode = mode;
            doitVirer = doitvirer;

            try {
                Dictionary<int, MediaItems> mil = getMedias(myTVTUser);
                string head = "";
                bool top = true;

                bool noChange = false;
                string fullName = getFullMediaItemName(mil, mil[level].compteur, mil[level].name, ref noChange);

                if (mil[level].level != 0) {
                    top = false;
                    int xi = level;
                    while (xi != 0 && mil[xi].level != 0) {
                        xi = mil[xi].level;
                    }
                    if (xi != 0) {
                        head = mil[xi].name;
                    }
                }

                Dictionary<string, MediaItems> mils = null;
                if (Mode != 8) {
                    mils = construitMILS(mil, Mode);
                } else {
                    mils = new Dictionary<string, MediaItems>();
                    construitMILSLevel(mil, ref mils, level, Mode);
                }
                AjouteDebug("updateMediaItemLibraries Mode= " + Mode + " mils.Count=" + mils.Count);


                if (Mode == 0 || Mode - 1 == 0) {
                    if (headDesign == 0) {
                        AjouteDebug("!!! cannot find headDesign !!!");
                    } else {
                        resetTempBool(mils, 0);
                        string d1 = TVToolsDir + @"\Designs";
                        creeTousDirectory(d1 + @"\toto");
                        AjouteDebug("update Designs");
                        updateEls = updateElements(mils, mil, d1, 0, headDesign, true, d1, doitJob, 0, false);
                        if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 0, 0);
                    }
                }
                if (Mode == 0 || Mode - 1 == 3) {
                    if (headCommand == 0) {
                        AjouteDebug("!!! cannot find headCommand !!!");
                    } else {
                        resetTempBool(mils, 3);
                        string d1 = TVToolsDir + @"\Commands";
                        creeTousDirectory(d1 + @"\toto");
                        AjouteDebug("update Commands");
                        updateEls = updateElements(mils, mil, d1, 3, headCommand, true, d1, doitJob, 0, false);
                        if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 3, 0);
                    }
                }
                if (Mode == 0 || Mode - 1 == 4) {
                    if (headPage == 0) {
                        AjouteDebug("!!! cannot find headPage !!!");
                    } else {
                        resetTempBool(mils, 4);
                        string d1 = TVToolsDir + @"\Templates";
                        creeTousDirectory(d1 + @"\toto");
                        AjouteDebug("update Pages");
                        updateEls = updateElements(mils, mil, d1, 4, headPage, true, d1, doitJob, 0, false);
                        if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 4, 0);
                    }
                }
                if (Mode == 0 || Mode - 1 == 5) {
                    if (headDatabase == 0) {
                        MediaItems mi2 = TVT.tvtEVW.createMediaItems(0, 5, 1, TVT.selectedCompaniesLevel, "Databases", "", 0, 0, "");
                        headDatabase = mi2.compteur;
                    }
                    if (headDatabase == 0) {
                        AjouteDebug("!!! cannot find headDatabase !!!");
                    } else {
                        resetTempBool(mils, 5);
                        string d1 = TVToolsDir + @"\misc\Databases";
                        creeTousDirectory(d1 + @"\toto");
                        AjouteDebug("update Databases");
                        updateEls = updateElements(mils, mil, d1, 5, headDatabase, true, d1, doitJob, 0, false);
                        if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 5, 0);
                    }
                }
                if (Mode == 0 || Mode - 1 == 6) {
                    if (headTemplate == 0) {
                        MediaItems mi2 = TVT.tvtEVW.createMediaItems(0, 6, 1, TVT.selectedCompaniesLevel, "GTemplates", "", 0, 0, "");
                        headTemplate = mi2.compteur;
                    }
                    if (headTemplate == 0) {
                        AjouteDebug("!!! cannot find headTemplate !!!");
                    } else {
                        resetTempBool(mils, 6);
                        string d1 = TVToolsDir + @"\TVTSTemplate";
                        creeTousDirectory(d1 + @"\toto");
                        AjouteDebug("update generic templates");
                        updateEls = updateElements(mils, mil, d1, 6, headTemplate, true, d1, doitJob, 0, false);
                        if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 6, 0);
                    }
                }
                if (Mode == 0 || Mode - 1 == 1) {
                    if (doitVirer) resetTempBool(mils, 1);
                    AjouteDebug("update Medias");
                    updateEls = updateElements(mils, mil, TVT.TVToolsDir + @"\videos", 1, headMedia, true, TVT.TVToolsDir + @"\videos", doitJob, 0, false);

                    List<int> mFF = new List<int>();

                    // on regarde si pas des dossiers de EmissionsDir/media2 (les autres librairies), on les ajoute.
                    foreach (int ID in mil.Keys) {
                        if (mil[ID].level == 0 && mil[ID].dirType == 2 && mil[ID].type == 1) {
                            mFF.Add(ID);
                        }
                    }

                    if (mFF.Count > 0) {
                        for (int i = 0; i < mFF.Count; i++) {
                            int ID = mFF[i];
                            AjouteDebug("update Medias " + mil[ID].name);
                            updateElements(mils, mil, mil[ID].name, 1, mil[ID].compteur, true, mil[ID].name, doitJob, 0, false);
                        }
                    }
                    updateLastModifyDateForDirectory1(mil, Mode);
                    if (doitVirer) testeSiDoitVirerMediaItems(mils, mil, 1, 0);
                }

                if (Mode == 8) {
                    if (doitVirer) resetTempBool(mils, 1);
                    AjouteDebug("update Medias for directory dir=" + fullName + " id=" + level + " top=" + top + " head=" + head);
                    string fullName1 = TVT.TVToolsDir + @"\videos";
                    string root = TVT.TVToolsDir + @"\videos";
                    if (fullName.StartsWith("\\\\")) {
                        if (top) {
                            fullName1 = fullName;
                            root = fullName;
                        } else {
                            fullName1 = fullName;
                            root = head;
                        }
                    } else {
                        if (fullName != "")
                            fullName1 = fullName1 + "\\" + fullName;
                    }
                    updateEls = updateElements(mils, mil, fullName1, 1, level, top, root, doitJob, 0, false);
                    updateLastModifyDateForDirectory1(mil, Mode);
                    if (doitVirer) {
                        testeSiDoitVirerMediaItems(mils, mil, 1, level);
                    }
                }

                if (mediasNumber > 0) {
                    TVT.tvtEVW.finChangementPourMediaItem(0, 2, 0, 0, 6, null);
                }

            } catch (Exception ex) {
                if (ex.Message != null) {
                    AjouteDebug("updateMediaItemLibraries catch error: " + ex.Message);
                }
            }
            AjouteDebug("created Medias number= " + mediasNumber);
            return updateEls;
        }

        public void updateLastModifyDateForDirectory(Dictionary<int, MediaItems> mil, MediaItems mi, DateTime lastM, bool mustUpdate) {
            try {
                MediaItems mi1 = mi;
                if (mi1 == null || mi1.level == 0) return;
                while (mi1.level != 0) {
                    if (mi1.lastModified < lastM) {
                        mi1.lastModified = lastM;
                        mi1.mustUpdate = true;
                        updateModifsMediaItems(mi1, false, null, false);
                    }
                    mi1 = mil[mi1.level];
                }
            } catch {
            }
        }

        public void updateLastModifyDateForDirectory1(Dictionary<int, MediaItems> mil, int mode) {
            try {

                foreach (int mi in mil.Keys) {
                    MediaItems mi1 = mil[mi];
                    if (mi1.type == 1 && mi1.dirType == 1 && (mi1.mustUpdate || mode == 0)) {
                        if (mode == 0) mi1.lastModified = DateTime.Now;
                        mi1.mustUpdate = false;
                        updateModifsMediaItems(mi1, false, null, false);
                    }
                }
            } catch {

            }
        }

        public bool MediaItemsDelete(List<int> ids, int modeDelete, TVTUser myTVTUser) {
            if (ids == null || ids.Count == 0) return false;
            Dictionary<int, MediaItems> mil = getMedias(myTVTUser);
            string root = TVT.TVToolsDir + "\\";
            string s = "";
            for (int i = 0; i < ids.Count; i++) {
                try {
                    int id = ids[i];
                    MediaItems mi = mil[id];
                    if (mi != null) {
                        s = root + getFullName(mil, id);
                        TVT.AjouteDebug("MediaItemsDelete ID=" + id + " s=" + s);
                        if (modeDelete == 1 || modeDelete == 2) {
                            try {
                                if (mil[id].dirType != 1) {
                                    if (mil[id].type == 1) TVT.deleteVideoFile(s, id);
                                    else TVT.deleteFile(s);
                                }
                            } catch {
                            }
                        }
                        if (modeDelete != 1) {
                            TVT.tvtEVW.MediaItemsDelete(id, mi.dirType, myTVTUser.Compteur, s);
                            TVT.tvtEVW.finChangementPourMediaItem(0, 2, TVT.IDMachine, id, 5, myTVTUser.Name);
                        }
                    } else {
                        TVT.AjouteDebug("MediaItemsDelete source is null for id=" + id);
                    }
                } catch (Exception ex) {
                    if (ex.Message != null) TVT.AjouteDebug("MediaItemsDelete error:" + ex.Message);
                }
            }
            return true;
        }

        public int getIDFromName(string name) {
            if (name == null || name == "") return 0;
            name = name.ToLower();
            try {
                List<string> ls = name.Split('\\').ToList();
                if (ls.Count > 1) {
                    int type = 1;
                    if (string.Compare(ls[0], "designs", true) == 0) {
                        type = 0;
                    }
                    if (string.Compare(ls[0], "databases", true) == 0) {
                        type = 5;
                    }
                    if (string.Compare(ls[0], "commands", true) == 0) {
                        type = 3;
                    }
                    if (type != -1) {
                        int root = TVT.tvtEVW.getRootMediaItemIDSQL(TVT.myCompanyID, type);
                        if (root != 0) {
                            int id = 0;
                            for (int i = 1; i < ls.Count; i++) {
                                id = TVT.tvtEVW.chercheMediaItemIDFromNameSQL(ls[i], root, type);
                                root = id;
                            }
                            return id;
                        }
                        AjouteDebug("getIDFFromName root=0!");
                    } else {
                        AjouteDebug("getIDFFromName type=-1!");
                    }
                } else {
                    AjouteDebug("getIDFFromName ls<2!");
                }
            } catch (Exception ex) {
                AjouteDebug("getIDFFromName error: " + ex.Message.ToString());
            }
            return 0;
        }

        public MediaItems copyMediaItem(int level, int IDForCopy, TVTUser myTVTUser) {
            AjouteDebug("copyMediaItem level=" + level + " IDForCopy=" + IDForCopy);
            MediaItems source = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, IDForCopy);
            if (source == null) return null;
            string sourceDirFull = getFullMediaItemName1(IDForCopy, "");
            sourceDirFull = sourceDirFull.TrimEnd('\\');
            if (source.type == 1) {
                sourceDirFull = TVT.TVToolsDir + @"\videos\" + sourceDirFull;
            } else if (source.type == 5) {
                sourceDirFull = TVT.TVToolsDir + @"\misc\databases\" + sourceDirFull;
            } else {
                return null;
            }
            AjouteDebug("copyMediaItem sourceDir=" + sourceDirFull);
            string destDir = getFullMediaItemName1(level, "");
            destDir = destDir.TrimEnd('\\');
            string destDirFull = "";
            if (source.type == 1) {
                destDirFull = TVT.TVToolsDir + @"\videos\" + destDir;
            } else if (source.type == 5) {
                destDirFull = TVToolsDir + @"\misc\databases\" + destDir;
            } else {
                return null;
            }
            destDirFull = destDirFull + "\\" + source.name;
            AjouteDebug("copyMediaItem look if existing " + destDirFull);
            if (System.IO.File.Exists(destDirFull)) {
                AjouteDebug("copyMediaItem item allready exist! " + destDirFull);
                string destDir2 = "";
                if (source.type == 1) {
                    destDir2 = @"\videos\" + destDir;
                }
                if (source.type == 5) {
                    destDir2 = @"databases\" + destDir;
                }
                destDir2 = destDir2 + "\\" + source.name;
                int databaseID = getIDFromName(destDir2);
                AjouteDebug("copyMediaItem destDir2=" + destDir2 + " databaseID = " + databaseID);
                if (databaseID != 0) {
                    AjouteDebug("copyMediaItem le MediaItem existe déjà, ne le recrée pas");
                    return null;
                }
            }
            MediaItems mei = createMediaItems(level, source.type, 0, TVT.selectedCompaniesLevel, source.title, source.name, source.duration, false, "", source.createdBy);
            if (mei != null) {
                int newID = mei.compteur;
                AjouteDebug("copyMediaItem newID=" + newID);
                mei.CopyMediaItems(source);
                AjouteDebug("copyMediaItem P1");
                updateModifsMediaItems(mei, true, myTVTUser, false);
                AjouteDebug("copyMediaItem P2 sourceDirFull=" + sourceDirFull + " destDirFull" + destDirFull);
                TVT.copyVideoFile(sourceDirFull, destDirFull);
                mei.realName = destDirFull;
                AjouteDebug("copyMediaItem P3");
            } else {
                AjouteDebug("copyMediaItem cannot create mei!");
            }
            return mei;
        }

        public MediaItems copyMediaItem1(int level, int IDForCopy, TVTUser myTVTUser) {
            Dictionary<int, MediaItems> mil = getMedias(myTVTUser);
            string root = TVT.TVToolsDir + "\\";
            MediaItems source = mil[IDForCopy];
            if (source == null) return null;
            string s = root + getFullName(mil, level) + "\\" + source.name;
            if (System.IO.File.Exists(s)) {
                TVT.AjouteDebug("copyMediaItem item allready exist! " + s);
                return null;
            }
            MediaItems mei = createMediaItems(level, source.type, 0, TVT.selectedCompaniesLevel, source.title, source.name, source.duration, false, "", source.createdBy);
            if (mei != null) {
                int newID = mei.compteur;
                mei.CopyMediaItems(source);
                mil.Add(mei.compteur, mei);
                updateModifsMediaItems1(mil, mei, true, myTVTUser);
                s = root + getFullName(mil, IDForCopy);
                string d = root + getFullName(mil, newID);
                TVT.copyVideoFile(s, d);
                mei.realName = d;
            }
            return mei;
        }

        public string valideLongueur(string name, int len) {
            string res = "";
            if (name != null && name != "" && len > 5) {
                int l = name.Length;
                if (l > len - 5) {
                    res = name.Substring(0, len - 5) + "...";
                } else {
                    res = name;
                }
            }
            return res;
        }

        public void updateMILElt1(Dictionary<int, MediaItems> mil, int num, bool effectueModifs) {
            try {
                if (mil[num].type == 3) return;
                MediaItems mi = mil[num];
                MediaItems parent = mil[num];
                MediaItems grandParent = null;
                if (mi.level == 0) return;
                parent = mil[mi.level];
                if (parent == null) return;
                if (parent.level == 0) {
                    if (mi.masterLevel != mi.compteur) {
                        if (effectueModifs) TVT.tvtEVW.updateMILElt(mi.compteur, mi.compteur);
                    }
                    return;
                }
                parent = mi;
                while (parent.level != 0) {
                    parent = mil[parent.level];
                    if (parent == null) return;
                    if (parent.level != 0) {
                        grandParent = mil[parent.level];
                        if (grandParent == null) return;
                        if (grandParent.level == 0) {
                            break;
                        }
                    } else {
                        break;
                    }
                }
                if (mi.compteur != parent.compteur && mi.masterLevel != parent.compteur) {
                    if (effectueModifs) TVT.tvtEVW.updateMILElt(mi.compteur, parent.compteur);
                }
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("updateMILElt for " + num + " error:" + ex.Message);
            }
        }

        public void updateMILElt(int num) {
            try {
                MediaItems mi = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, num);
                if (mi == null || mi.type == 3) return;
                MediaItems parent = null;
                MediaItems grandParent = null;
                if (mi.level == 0) return;
                parent = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, mi.level);
                if (parent == null) return;
                if (parent.level == 0) {
                    if (mi.masterLevel != mi.compteur) {
                        TVT.tvtEVW.updateMILElt(mi.compteur, mi.compteur);
                    }
                    return;
                }
                parent = mi;
                while (parent.level != 0) {
                    parent = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, parent.level);
                    if (parent == null) return;
                    if (parent.level != 0) {
                        grandParent = TVT.tvtEVW.getMediaItemFromIdSQL(TVT.myCompanyID, parent.level);
                        if (grandParent == null) return;
                        if (grandParent.level == 0) {
                            break;
                        }
                    } else {
                        break;
                    }
                }
                if (mi.compteur != parent.compteur && mi.masterLevel != parent.compteur) {
                    TVT.tvtEVW.updateMILElt(mi.compteur, parent.compteur);
                }
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("updateMILElt for " + num + " error:" + ex.Message);
            }
        }

        public void updateModifsMediaItems1(Dictionary<int, MediaItems> mil, MediaItems mi, bool signaleChangement, TVTUser myTVTUser) {
            try {
                int idUser = 0;
                if (myTVTUser != null) idUser = myTVTUser.Compteur;
                mi.name = valideLongueur(mi.name, 255);
                mi.subtype = valideLongueur(mi.subtype, 255);
                mi.title = valideLongueur(mi.title, 255);
                mi.description = valideLongueur(mi.description, 255);
                mi.realName = valideLongueur(mi.realName, 255);
                // les dossiers de videos gardent leur date de modification
                if (!(mi.type == 1 && mi.dirType == 1)) {
                    mi.lastModified = DateTime.Now;
                }
                updateMILElt1(mil, mi.compteur, false);
                TVT.tvtEVW.updateModifsMediaItems(mi, idUser);
                if (signaleChangement) {
                    TVT.tvtEVW.finChangementPourMediaItem(0, 2, TVT.IDMachine, mi.compteur, 4, myTVTUser.Name);
                }
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("updateModifsMediaItems error:" + ex.Message);
            }
        }

        public void updateModifsMediaItems(MediaItems mi, bool signaleChangement, TVTUser myTVTUser, bool mustUpdateMILElt) {
            try {
                int idUser = 0;
                if (myTVTUser != null) idUser = myTVTUser.Compteur;
                mi.name = valideLongueur(mi.name, 255);
                mi.subtype = valideLongueur(mi.subtype, 255);
                mi.title = valideLongueur(mi.title, 255);
                mi.description = valideLongueur(mi.description, 255);
                mi.realName = valideLongueur(mi.realName, 255);
                // les dossiers de videos gardent leur date de modification
                if (!(mi.type == 1 && mi.dirType == 1)) {
                    mi.lastModified = DateTime.Now;
                }
                if (mustUpdateMILElt) {
                    updateMILElt(mi.compteur);
                }
                TVT.tvtEVW.updateModifsMediaItems(mi, idUser);
                if (signaleChangement) {
                    TVT.tvtEVW.finChangementPourMediaItem(0, 2, TVT.IDMachine, mi.compteur, 4, myTVTUser.Name);
                }
            } catch (Exception ex) {
                if (ex.Message != null) TVT.AjouteDebug("updateModifsMediaItems error:" + ex.Message);
            }
        }

        #endregion
    }
}
