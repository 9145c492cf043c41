using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace Nornenia.Utils
{
	/// <summary>
	/// Watcher für Directorys, Raising Events erst nach einer Verzögerung, um Dateien bevor Changes geprüft werden zu berücksichtigen
	/// </summary>
	public class DelayedFileSystemWatcher : IDisposable
	{
		/// <summary>
		/// Subscribers get every event collected during one delay window as a single array, in
		/// arrival order.
		/// </summary>
		public delegate void FileSystemEventHandler(object sender, FileSystemEventArgs[] e);
		FileSystemWatcher fileSystemWatcher = null;

		/// <summary>
		/// True while a notify thread is sleeping. Guarded by lockObj, so at most one such thread
		/// is pending at a time.
		/// </summary>
		bool changeThreadActive = false;
		object lockObj = new object();
		int delayMs = 1000;
		List<FileSystemEventArgs> listOfChanges = new List<FileSystemEventArgs>();


		/// <summary>
		/// Initialisiert eine Instanz der Nornenia.Utils.DelayedFileSystemWatcher-Klasse mithilfe des angegebenen Verzeichnisses und Dateifilters.
		/// </summary>
		/// <param name="filter">
		/// Der Dateifilter
		/// </param>
		/// <param name="path">
		/// Das für das Watching infrage kommende Verzeichnis
		/// </param>
		/// <param name="delayMs">
		/// Millisekunden, bevor der Event ausgelöst wird, es können beliebig viele Events zu einem zusammengefasst werden
		/// </param>
		public DelayedFileSystemWatcher(string path, string filter, int delayMs)
		{
			this.delayMs = delayMs;
			fileSystemWatcher = new FileSystemWatcher(path, filter);

			fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(PluginwatcherChanged);
			fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(PluginwatcherChanged);
			fileSystemWatcher.Deleted += new System.IO.FileSystemEventHandler(PluginwatcherChanged);
			fileSystemWatcher.Renamed += new RenamedEventHandler(PluginwatcherRenamed);
		}

		/// <summary>
		/// Ruft einen Wert ab, mit dem angegeben wird, ob die FileSystemWatcher-Komponente aktiviert ist, oder legt diesen fest.
		/// </summary>
		public bool EnableRaisingEvents
		{
			get { return fileSystemWatcher.EnableRaisingEvents; }
			set { fileSystemWatcher.EnableRaisingEvents = value; }
		}

		/// <summary>
		/// Ruft den Filter für den Überprüfungsbereich ab oder legt diesen fest.
		/// </summary>
		public string Filter
		{
			get { return fileSystemWatcher.Filter; }
			set { fileSystemWatcher.Filter = value; }
		}

		/// <summary>
		/// Ruft einen Wert ab, mit dem angegeben wird, ob das aktuelle Verzeichnis und die Unterverzeichnisse auch überwacht werden, oder legt diesen fest.
		/// </summary>
		public bool IncludeSubdirectories
		{
			get { return fileSystemWatcher.IncludeSubdirectories; }
			set { fileSystemWatcher.IncludeSubdirectories = value; }
		}

		public NotifyFilters NotifyFilter
		{
			get { return fileSystemWatcher.NotifyFilter; }
			set { fileSystemWatcher.NotifyFilter = value; }
		}

		public string Path
		{
			get { return fileSystemWatcher.Path; }
			set { fileSystemWatcher.Path = value; }
		}

		/// <summary>
		/// Only the inner watcher is disposed. A notify thread that is already sleeping is not
		/// stopped and still raises its batch.
		/// </summary>
		public void Dispose()
		{
			if (fileSystemWatcher != null)
			{	
				fileSystemWatcher.Dispose();
				fileSystemWatcher = null;					
			}
		}


		private FileSystemEventHandler delayedChangeHandler;

		/// <summary>
		/// Add and remove retry the compare-exchange until the field still holds the value that was
		/// read. Concurrent subscriptions therefore cannot overwrite each other.
		/// </summary>
		public event FileSystemEventHandler DelayedChange
		{
			add
			{
				FileSystemEventHandler h;
				do 
				{
					h = delayedChangeHandler;
				} while (h != System.Threading.Interlocked.CompareExchange<FileSystemEventHandler>(ref delayedChangeHandler, (FileSystemEventHandler)System.Delegate.Combine(h, value), h));
			}
			remove
			{
				FileSystemEventHandler h;
				do 
				{
					h = delayedChangeHandler;
				} while (h != System.Threading.Interlocked.CompareExchange<FileSystemEventHandler>(ref delayedChangeHandler, (FileSystemEventHandler)System.Delegate.Remove(h, value), h));
			}
		}

		private void PluginwatcherRenamed(object sender, System.IO.RenamedEventArgs e)
		{
			DoAsyncChangeNotify(e);
		}
		
		private void PluginwatcherChanged(object sender, System.IO.FileSystemEventArgs e)
		{
			DoAsyncChangeNotify(e);
		}

		/// <summary>
		/// Handlers run while lockObj is held. Events that arrive during a handler wait in
		/// DoAsyncChangeNotify and then open a new window.
		/// </summary>
		private void AsyncChangeNotify_Thread(object arg)
		{
			System.Threading.Thread.Sleep(delayMs);			

			lock (lockObj)
			{
				FileSystemEventHandler handler = delayedChangeHandler;
				if (handler != null)
				{
					handler(this, listOfChanges.ToArray());
				}

				// The flag is reset inside the same lock, so the next event starts a fresh timer.
				// Example: with delayMs 1000, events at 0, 300 and 900 ms give one call with three
				// entries at about 1000 ms. An event at 1100 ms starts a new batch.
				listOfChanges = new List<FileSystemEventArgs>();
				changeThreadActive = false;
			}
		}


		/// <summary>
		/// Runs on the watcher's event threads. The first event of a window starts the timer
		/// thread, and later ones are only appended. Duplicate events are kept, not merged.
		/// </summary>
		private void DoAsyncChangeNotify(System.IO.FileSystemEventArgs evt)
		{	
			lock (lockObj)
			{
				if (!changeThreadActive)
				{
					changeThreadActive = true;
					System.Threading.Thread t = new System.Threading.Thread(new ParameterizedThreadStart(AsyncChangeNotify_Thread));
					t.Start();
				}
				if (listOfChanges == null)
				{
					listOfChanges = new List<FileSystemEventArgs>();
				}
				listOfChanges.Add(evt);
			}
		}
	}
}
