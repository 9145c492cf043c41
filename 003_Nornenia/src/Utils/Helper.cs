/*
 * Static helpers for starting COM services locally or on a named server, hashing and copying
 * streams with MD5, converting values and lists, writing archive content to disk, and finding free
 * TCP ports on loopback. The connect methods wrap any failure in NorneniaConnectException, which
 * records the type name and the server name. The save path runs SaveContentsToDisk, then
 * SaveContentToDisk, then SaveContentToPath, then CopyWithCheck, then CopyWithMD5, so every file
 * written is checked against the archive's checksum. Each hashing method rewinds its source to
 * position 0 first, so the source stream must be seekable. The only shared state is the static log
 * that the stopwatch blocks use.
 */
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using Nornenia.Utils;
using Nornenia.Archive;
using System.Threading.Tasks;
using Nornenia.DB;
using System.Runtime.Serialization;

namespace Nornenia.Utils
{
	public static class Helper
	{
		private static readonly NorneniaStopWatch.SwLog norneniaLog = new NorneniaStopWatch.SwLog("Nornenia.Helper");

		public static Object ConnectToService(Type type, string server)
		{
			try
			{
				// A null or empty server means the object is created in this process; the wrapped
				// exception then shows "(none)" as the server.
				if (String.IsNullOrEmpty(server))
				{
					return Activator.CreateInstance(type);
				}
				else
				{
					// For a remote server, the class is found by its GUID as a COM CLSID and
					// created on that machine.
					return Activator.CreateInstance(Type.GetTypeFromCLSID(type.GUID, server));
				}
			}
			catch (Exception ex)
			{
				throw new NorneniaConnectException(null, ex, type.FullName, String.IsNullOrEmpty(server) ? "(none)" : server);
			}
		}

		public static TInterface ConnectToService<TClass, TInterface>(string server) where TClass : class, TInterface, new()
		{
			try
			{
				if (String.IsNullOrEmpty(server))
				{
					// Local creation goes through the new() constraint and is cast to the
					// interface; the remote path does the same cast on the COM object.
					return (TInterface)(new TClass());
				}
				else
				{
					return (TInterface)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(TClass).GUID, server));
				}
			}
			catch (Exception ex)
			{
				throw new NorneniaConnectException(null, ex, typeof(TClass).FullName, String.IsNullOrEmpty(server) ? "(none)" : server);
			}
		}

		[global::System.Serializable]
		public class NorneniaConnectException : NorneniaException
		{
			protected NorneniaConnectException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
			{
			}

			/// <summary>
			/// MakeArgs stores the type name, the server name and the inner message in that order,
			/// and TypeName and ServerName read them back by index.
			/// </summary>
			internal NorneniaConnectException(object thrower, Exception ex, string typeName, string serverName)
				: base(thrower, ex, NorneniaException.MakeArgs(typeName, serverName, ex.Message))
			{
			}

			public string TypeName { get { return args[0] as String; } }
			public string ServerName { get { return args[1] as String; } }

			protected override string ResourcePath()
			{
				return "M:Nornenia.Utils.Helper.NorneniaConnectException";
			}
		}

		/// <summary>
		/// Treats a null list the same as one with no items, so callers need no separate null
		/// check.
		/// </summary>
		public static bool IsNullOrEmpty<Tval>(IList<Tval> list)
		{
			return list == null || list.Count == 0;
		}

		

		/// <summary>
		/// Berechnet die MD5 Summe eines Streams
		/// </summary>
		/// <param name="file"></param>
		public static Md5Value CreateMD5(Stream file)
		{
			using (NorneniaStopWatch.Create(norneniaLog, "MD5.CreateMD5"))
			{
				// Hashing always starts from the beginning of the stream, whatever position the
				// caller left it at; the stream is left at its end afterwards.
				if (file.Position != 0)
					file.Position = 0;

				MD5 md5 = System.Security.Cryptography.MD5.Create();

				// Data is read in 32,768-byte chunks. A 70,000-byte stream takes reads of 32,768,
				// 32,768 and 4,464 bytes, then a read of 0 ends the loop.
				byte[] buffer = new byte[0x8000];
				int rlen = 0;
				do
				{
					rlen = file.Read(buffer, 0, buffer.Length);
					md5.TransformBlock(buffer, 0, rlen, buffer, 0);
				} while (rlen > 0);

				// The final read returned 0 bytes, so there is nothing left to hash; this call
				// only completes the MD5 computation so that Hash can be read.
				md5.TransformFinalBlock(buffer, 0, 0);
                // The 16-byte hash array becomes an Md5Value through an implicit conversion.
                Nornenia.Archive.Md5Value retval = md5.Hash;
				return retval;
			}
		}

		public async static Task<Md5Value> CreateMD5Async(Stream file)
		{
			// Timings are logged under the same label as the synchronous version.
			using (NorneniaStopWatch.Create(norneniaLog, "MD5.CreateMD5"))
			{
				if (file.Position != 0)
					file.Position = 0;

				MD5 md5 = System.Security.Cryptography.MD5.Create();

				byte[] buffer = new byte[0x8000];
				int rlen = 0;
				do
				{
					rlen = await file.ReadAsync(buffer, 0, buffer.Length);
					md5.TransformBlock(buffer, 0, rlen, buffer, 0);
				} while (rlen > 0);

				md5.TransformFinalBlock(buffer, 0, 0);

				return md5.Hash;
			}
		}

		/// <summary>
		/// Kopiert eine Source-Stream in eine Zielstream und berechnet dabei die MD5 Summe des Streams
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		public static Md5Value CopyWithMD5(Stream source, Stream target)
		{
			using (NorneniaStopWatch.Create(norneniaLog, "MD5.CopyWithMD5"))
			{
				if (source.Position != 0)
					source.Position = 0;

				MD5 md5 = System.Security.Cryptography.MD5.Create();

				const int buffsize = 0x8000;
				byte[] buffer = new byte[buffsize];
				int rlen = 0;
				do
				{
					rlen = source.Read(buffer, 0, buffer.Length);
					// Each chunk is written to the target before it is hashed. The target is not
					// rewound, so writing starts at its current position.
					target.Write(buffer, 0, rlen);
					md5.TransformBlock(buffer, 0, rlen, buffer, 0);
				} while (rlen > 0);

				md5.TransformFinalBlock(buffer, 0, 0);
				return md5.Hash;
			}
		}

		public async static Task<Md5Value> CopyWithMD5Async(Stream source, Stream target)
		{
			using (NorneniaStopWatch.Create(norneniaLog, "MD5.CopyWithMD5"))
			{
				if (source.Position != 0)
					source.Position = 0;

				MD5 md5 = System.Security.Cryptography.MD5.Create();

				const int buffsize = 0x8000;
				byte[] buffer = new byte[buffsize];
				int rlen = 0;
				do
				{
					rlen = await source.ReadAsync(buffer, 0, buffer.Length);
					await target.WriteAsync(buffer, 0, rlen);
					md5.TransformBlock(buffer, 0, rlen, buffer, 0);
				} while (rlen > 0);

				md5.TransformFinalBlock(buffer, 0, 0);
				return md5.Hash;
			}
		}

		/// <summary>
		///  Kopiert einen Source-Stream in einen Zielstream, berechnet dabei die MD5-Prüfsumme
		///  des Streams und vergleicht sie mit der erwarteten Prüfsumme
		/// </summary>
		/// <param name="source">
		/// Datenstrom
		/// </param>
		/// <param name="target">
		/// Ausgabestrom
		/// </param>
		/// <param name="expectedCheckSum">
		/// erwartete Prüfsumme
		/// </param>
		/// <exception cref="NorneniaDataCorruptionException"> 
		/// wenn die berechnet Prüfsumme nicht mit der Prüfsumme übereinstimmt
		/// </exception>
		public static void CopyWithCheck(Stream source, Stream target, Md5Value expectedCheckSum)
		{
			// The whole copy finishes before the comparison, so the target already holds all the
			// data when the exception is thrown.
			Md5Value md5 = Helper.CopyWithMD5(source, target);
			if ( md5 != expectedCheckSum)
			{
				throw new NorneniaDataCorruptionException(source, expectedCheckSum.ToString(), md5.ToString());
			}
		}

		/// <summary>
		///  Berechnet die MD5-Prüfsumme eines Streams, vergleicht sie mit der erwarteten Prüfsumme
		///  und setzt den Stream danach an den Anfang zurück
		/// </summary>
		/// <param name="source">
		/// Datenstrom
		/// </param>
		/// <param name="expectedCheckSum">
		/// erwartete Prüfsumme
		/// </param>
		/// <exception cref="NorneniaDataCorruptionException"> 
		/// wenn die berechnet Prüfsumme nicht mit der Prüfsumme übereinstimmt
		/// </exception>
		public static void VerifyStream(Stream source, Md5Value expectedCheckSum)
		{
			Md5Value md5 = Helper.CreateMD5(source);
			// The stream is rewound before the comparison, so it sits at position 0 whether or not
			// the check throws.
			source.Position = 0;
			if (md5 != expectedCheckSum)
			{
				throw new NorneniaDataCorruptionException(source, expectedCheckSum.ToString(), md5.ToString());
			}
		}

		/// <summary>
		/// Converts between Database types and app-values.
		/// Mostly useful for enums which are stored as integers in the database.
		/// </summary>
		public static T Convert<T>(object obj)
		{
			return DBAccess.ChangeTypeEx<T>(obj);
		}

		public static IList<Parent> ConvertList<Parent, Derived>(IList<Derived> listOld) where Derived : Parent
		{
			// Builds a new list sized to the old count; each item is upcast because Derived
			// derives from Parent, and the old list is not changed.
			IList<Parent> listNew = new List<Parent>(listOld.Count);

			foreach (Derived d in listOld)
			{
				listNew.Add(d);
			}

			return listNew;
		}

		public static List<String> SaveContentsToDisk(IDocument doc, String rootDir, INorneniaArchive paa)
		{
			List<String> paths = new List<String>();
			foreach (IContent cont in doc.Contents)
			{
				paths.Add(SaveContentToDisk(cont, rootDir, paa));
			}

			return paths;
		}

		public static String SaveContentToDisk(IContent cont, String rootDir, INorneniaArchive paa)
		{
			// Only the file-name part of the stored name is kept, so the file lands directly in
			// rootDir. For example, ConId 42 and a stored name of "a\b\report.pdf" give
			// rootDir\42_report.pdf.
			String path = System.IO.Path.Combine(rootDir, cont.ConId + "_" + System.IO.Path.GetFileName(cont.File.Name));
			SaveContentToPath(cont, path, paa);
			return path;
		}

		public static void SaveContentToPath(IContent cont, String path, INorneniaArchive paa)
		{
			using (FileOut fd = paa.GetFile(cont.File.Id))
			{
				// FileMode.Create replaces any existing file at that path.
				using (FileStream fs = new FileStream(path, FileMode.Create))
				{
					Helper.CopyWithCheck(fd.File, fs , fd.Md5);
				}
			}
		}

		public static int PortFindFree(int start)
		{
			// Scans from start up to 4999 inclusive. A start of 4998 checks 4998 and 4999, and a
			// start of 5000 or more checks nothing and returns -1.
			for (int i = start; i < 5000; i++)
			{
				if (PortIsFree(i))
					return i;
			}
			return -1;
		}

		public static bool PortIsFree(int port)
		{
			// Only the loopback address is tested, and the result is true only at the moment of
			// the check.
			TcpListener tcpListener = new TcpListener(IPAddress.Loopback, port);

            try
			{
				// Check if we can create a TCPServer on this port.  
				tcpListener.Start();
				tcpListener.Stop();
				return true;
			}
			catch (SocketException)
			{
				// A SocketException when starting the listener means the port cannot be bound, so
				// it is reported as in use.
				return false;
			}
		}
}
}
