namespace Melroro.Valsavik.CE
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FilesForCE 的摘要说明。
	/// </summary>
	internal class FilesForCE : IDisposable
	{
		[DllImport("Kernel32.dll")]    private static extern int CloseHandle(IntPtr hObject);
        /// <summary>
        /// The enums are passed as their int values, which must match the Win32 constants bit for
        /// bit.
        /// </summary>
        [DllImport("Kernel32.dll")]    private static extern IntPtr CreateFile( string lpFileName, FileAccess dwDesiredAccess, FileShare dwShareMode, int lpSecurityAttributes , CreationDisposition dwCreationDisposition, FlagsAndAttributes dwFlagsAndAttributes, int hTemplateFile);
        [DllImport("kernel32.dll")]    public static extern bool FlushFileBuffers(IntPtr hFile);

		/// <summary>
		/// Nonzero only between a failed handoff and the next close; a successful open hands the
		/// handle to the FileStream.
		/// </summary>
		private IntPtr _openHandle = IntPtr.Zero;
		private const int INVALID_HANDLE_VALUE = -1;

		/// <summary>
		/// Values match the Win32 dwCreationDisposition codes; only one is passed at a time.
		/// </summary>
		private enum CreationDisposition: int
		{
			/// <summary> 
			/// 存在则创建失败；不存在则创建 
			/// </summary> 
			CREATE_NEW = 1, 

			/// <summary> 
			/// 不管存不存在一律创建，存在则覆盖 
			/// </summary> 
			CREATE_ALWAYS = 2, 

			/// <summary> 
			/// （常用）存在则打开；不存在则失败 
			/// </summary> 
			OPEN_EXISTING = 3, 

			/// <summary> 
			/// 存在则打开，不存在则创建 
			/// </summary> 
			OPEN_ALWAYS = 4, 

			/// <summary> 
			/// 存在则截取；不存在则失败 
			/// </summary> 
			TRUNCATE_EXISTING = 5, 
		}

		private enum FileShare: int
		{
			/// <summary> 
			/// 0x00000001   
			/// 对文件的随后的打开操作，允许该文件进行读操作。如果这个值不指定的话，那么文件的当前打开不能进行读操作，直到这个文件的句柄关闭为止。 
			/// </summary> 
			FILE_SHARE_READ = 0x1, 

			/// <summary> 
			/// 0x00000002   
			/// 对文件的随后的打开操作，允许该文件进行写操作。如果这个值不指定的话，那么文件的当前打开不能进行写操作，直到这个文件的句柄关闭为止。 
			/// </summary> 
			FILE_SHARE_WRITE = 0x2, 

			/// <summary> 
			/// 0x00000004   
			/// 对文件的随后的打开操作，允许该文件进行删除操作。如果这个值不指定的话，那么文件的当前打开不能进行删除操作，直到这个文件的句柄关闭为止。 
			/// </summary> 
			FILE_SHARE_DELETE = 0x4, 
		}

		// dwFlagsAndAttributes Flags
		private enum FlagsAndAttributes: int
		{
			/// <summary> 
			/// 0x10000000   
			/// 指定当前对象是可以随机存取的。这个标识指示文件系统对文件的操作进行缓冲时按随机存取优化。如果文件是按序列存取的（如多媒体对文件的处理），则建议使用FILE_FLAG_SEQUENTIAL_SCAN标识。 
			/// </summary> 
			FILE_FLAG_RANDOM_ACCESS = 0x10000000, 

			/// <summary> 
			/// 0x08000000   
			/// 表示文件是被顺序访问的，因此系统应该在预读和延迟写方面加以优化。注意：这个优化是在文件系统的cache方面。 
			/// </summary> 
			FILE_FLAG_SEQUENTIAL_SCAN = 0x8000000, 

			/// <summary> 
			/// 0x80000000   
			/// 指定当前对象采用直写操作。写操作将在每次写操作后执行，并不是在cache刷新时执行。 
			/// </summary> 
			FILE_FLAG_WRITE_THROUGH = -2147483648, 

			/// <summary> 
			/// 0x40000000   
			/// 指定当前对象采用异步I/O方式。如果采用该种做法，则ReadFile/WriteFile可以立即返回，而不用等待I/O操作的完成。如果指定了这个标识，对这个对象的ReadFile/WriteFile请求必须由一个lpOverlapped参数。 
			/// </summary> 
			FILE_FLAG_OVERLAPPED = (0x40000000), 

			/// <summary> 
			/// 0x20000000   
			/// 这个标识告诉文件系统不能缓存对文件的读写，所有的读写操作要直接到磁盘。当读/写比较大的数据时指定这个标志，性能比较好，因为这样就避免了多次将一大块数据在cache和用户buffer间的拷贝。 
			/// </summary> 
			FILE_FLAG_NO_BUFFERING = (0x20000000), 

			/// <summary> 
			/// 0x02000000   
			/// Indicates that the file is being opened or created for a backup or restore operation. 
			/// </summary> 
			FILE_FLAG_BACKUP_SEMANTICS = (0x02000000), 

			/// <summary> 
			/// 0x04000000   
			/// When the last handle is closed, delete file. Useful for temporary files. 
			/// </summary> 
			FILE_FLAG_DELETE_ON_CLOSE = (0x04000000), 

			/// <summary> 
			/// 0x00100000   
			/// Requests that NTFS not "recall" the data stored in the remote data 
			/// storage. 
			/// </summary> 
			FILE_FLAG_OPEN_NO_RECALL = (0x00100000), 

			/// <summary> 
			/// 0x00200000   
			/// Normal file opens automatically resolve reparse points. When this flag is set, 
			/// CreateFile instead opens the file that represents the reparse point.     
			/// </summary> 
			FILE_FLAG_OPEN_REPARSE_POINT = (0x00200000), 

			/// <summary> 
			/// 0x01000000   
			/// 按POSIX规则存取文件，文件名区分大小写。 
			/// </summary> 
			FILE_FLAG_POSIX_SEMANTICS = (0x01000000)
		}

		/// <summary>
		/// These values are single bits, so they can be combined with |.
		/// </summary>
		private enum FileAccess: int
		{
			/// <summary> 
			/// Specifies read access to the file. Data can be read from the file and the 
			/// file pointer can be modified. Combine with GENERIC_WRITE for read-write 
			/// access. 
			/// </summary> 
			GENERIC_READ = -2147483648, 

			/// <summary> 
			/// Specifies write access to the file. Data can be written to the file and 
			/// the file pointer can be modified. Combine with GENERIC_READ for 
			/// read-write access. 
			/// </summary> 
			GENERIC_WRITE = 1073741824, 

			/// <summary> 
			/// 0x20000000 
			/// Specifies that the file can be executed by a process. 
			/// </summary> 
			GENERIC_EXECUTE = 536870912, 

			/// <summary>
			/// 0x10000000.
			/// </summary>
			GENERIC_ALL = 268435456, 
		}

		/// <summary>
		/// No file is open until OpenFileForSecureOverwrite is called.
		/// </summary>
		internal FilesForCE()
		{
		}

		#region IDisposable 成员
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);			
		}

		/// <summary>
		/// The handle is released on both paths; disposing only adds managed cleanup, and there is
		/// none.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
			// 释放非托管资源
			if (!_openHandle.Equals(IntPtr.Zero)&&(_openHandle.ToInt32()!=INVALID_HANDLE_VALUE))
			{
				// Resetting to zero makes a second Dispose do nothing.
				CloseHandle(_openHandle);
				_openHandle=IntPtr.Zero;
			}		
		}
		#endregion

		#region 解决死锁内功威力之一计
		/// <summary>
		/// 解决IO死锁问题
		/// 使用example:
		/// 	using (FileStream fs = new FilesForCE().OpenFileForSecureOverwrite(path)) {
		///			具体读写操作}
		/// </summary>
		/// <param name="path">ce端的完整路径</param>
		/// <returns></returns>
		internal FileStream OpenFileForSecureOverwrite(string /* ANSI */ path)
		{
			// Reopening first closes any handle this instance still holds, so a repeated call does
			// not leak one.
			if (!_openHandle.Equals(IntPtr.Zero)&&
				(_openHandle.ToInt32()!=INVALID_HANDLE_VALUE))
			{
				CloseHandle(_openHandle);
				_openHandle=IntPtr.Zero;
			}
			// OPEN_EXISTING fails for a missing file, and the read/write share modes let other
			// handles read and write the file while it is open. Write-through sends each write to
			// the disk instead of leaving it in the cache.
			_openHandle = CreateFile(path, FileAccess.GENERIC_READ|FileAccess.GENERIC_WRITE, FileShare.FILE_SHARE_READ|FileShare.FILE_SHARE_WRITE,
				0, CreationDisposition.OPEN_EXISTING, FlagsAndAttributes.FILE_FLAG_WRITE_THROUGH, 0);
			// Failure returns null instead of throwing, so callers must check for null before the
			// using block.
			if (_openHandle.ToInt32() == INVALID_HANDLE_VALUE)
				return null;
			// ReadWrite must match the GENERIC_READ|GENERIC_WRITE access requested above.
			FileStream stream = new FileStream(_openHandle, System.IO.FileAccess.ReadWrite);
			//句柄交给返回的FileStream，由它关闭
			_openHandle = IntPtr.Zero;
			return stream;
		}
		#endregion
	}
}
