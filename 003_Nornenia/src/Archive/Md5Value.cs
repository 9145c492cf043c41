using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Nornenia.Archive
{
	/// <summary>
	/// An MD5 checksum. Two values are equal when their bytes are equal; the text form is the
	/// bytes as lower-case hex digits.
	/// </summary>
	[Serializable]
	public sealed class Md5Value : IEquatable<Md5Value>
	{
		private readonly byte[] value;

		public Md5Value(byte[] value)
		{
			this.value = value ?? throw new ArgumentNullException(nameof(value));
		}

		/// <summary>
		/// Reads the hex text form written by <see cref="AsString"/>.
		/// </summary>
		public Md5Value(string hex)
			: this(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray())
		{
		}

		public static implicit operator Md5Value(byte[] value)
		{
			return value == null ? null : new Md5Value(value);
		}

		public string AsString => string.Concat(value.Select(b => b.ToString("x2")));

		public static Md5Value CreateMD5(byte[] data)
		{
			using (var md5 = MD5.Create())
				return md5.ComputeHash(data);
		}

		/// <summary>
		/// Hashes the stream from its current position to its end, or from its start when fromStart is set.
		/// </summary>
		public static Md5Value CreateMD5(Stream stream, bool fromStart)
		{
			if (fromStart)
				stream.Position = 0;
			using (var md5 = MD5.Create())
				return md5.ComputeHash(stream);
		}

		/// <summary>
		/// Hashes the file at the given path.
		/// </summary>
		public static Md5Value CreateMD5(string path)
		{
			using (var file = File.OpenRead(path))
				return CreateMD5(file, false);
		}

		public bool Equals(Md5Value other)
		{
			return !ReferenceEquals(other, null) && value.SequenceEqual(other.value);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Md5Value);
		}

		public override int GetHashCode()
		{
			return BitConverter.ToInt32(value.Concat(new byte[4]).ToArray(), 0);
		}

		public static bool operator ==(Md5Value a, Md5Value b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(Md5Value a, Md5Value b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return AsString;
		}
	}
}
