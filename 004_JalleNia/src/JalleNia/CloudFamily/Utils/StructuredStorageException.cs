/*
 * Is raised by StructuredStorageRoot when a compound file cannot be opened, and keeps the
 * underlying error as its inner exception.
 */
using System;
using System.Runtime;
using System.IO.Packaging;

namespace JalleNia.CloudFamily.Utils
{
	public class StructuredStorageException : Exception
	{
		public StructuredStorageException()
		{
		}

		public StructuredStorageException(string message): base (message)
		{
		}

		public StructuredStorageException(string message, Exception innerException): base (message, innerException)
		{
		}
	}
}
