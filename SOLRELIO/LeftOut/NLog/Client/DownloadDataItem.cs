/*
 * Holds one XML attribute, name, and converts the object to and from XML text, either in memory or
 * through a file. One XmlSerializer for the type is created on first use and shared by every later
 * call. Each operation that can throw also has a bool-returning overload. That overload catches
 * any exception, returns false and hands the exception back through an out parameter, while the
 * shorter overloads discard it.
 */
using SOLRELIO.Core;
using SOLRELIO.Util;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRELIO.Client
{
[Serializable]
[XmlType(AnonymousType=true), GeneratedCode("System.Xml", "4.0.30319.17929"), DesignerCategory("code")]
public class DownloadDataItem : SOLRELIOBase
{
	private string nameField;

	private static XmlSerializer serializer;

	[XmlAttribute]
	public string name
	{
		get
		{
			return this.nameField;
		}
		set
		{
			// The change notification fires only when the value differs from the current one, or
			// when the field is still null, in which case even assigning null raises it.
			if (this.nameField == null || !this.nameField.Equals(value))
			{
				this.nameField = value;
				this.OnPropertyChanged("name");
			}
		}
	}

	private static XmlSerializer Serializer
	{
		get
		{
			if (DownloadDataItem.serializer == null)
			{
				DownloadDataItem.serializer = new XmlSerializer(typeof(DownloadDataItem));
			}
			return DownloadDataItem.serializer;
		}
	}

	public virtual string Serialize()
	{
		StreamReader streamReader = null;
		MemoryStream memoryStream = null;
		string result;
		try
		{
			memoryStream = new MemoryStream();
			DownloadDataItem.Serializer.Serialize(memoryStream, this);
			// The stream is rewound after writing so the reader starts from the first byte instead
			// of the end.
			memoryStream.Seek(0L, SeekOrigin.Begin);
			streamReader = new StreamReader(memoryStream);
			result = streamReader.ReadToEnd();
		}
		finally
		{
			if (streamReader != null)
			{
				streamReader.Dispose();
			}
			if (memoryStream != null)
			{
				memoryStream.Dispose();
			}
		}
		return result;
	}

	public static bool Deserialize(string xml, out DownloadDataItem obj, out Exception exception)
	{
		exception = null;
		// obj is set to null before the attempt, so on failure the caller receives null together
		// with the exception.
		obj = null;
		bool result;
		try
		{
			obj = DownloadDataItem.Deserialize(xml);
			result = true;
		}
		catch (Exception ex)
		{
			exception = ex;
			result = false;
		}
		return result;
	}

	public static bool Deserialize(string xml, out DownloadDataItem obj)
	{
		Exception e;
		return DownloadDataItem.Deserialize(xml, out obj, out e);
	}

	public static DownloadDataItem Deserialize(string xml)
	{
		StringReader stringReader = null;
		DownloadDataItem result;
		try
		{
			stringReader = new StringReader(xml);
			result = (DownloadDataItem)DownloadDataItem.Serializer.Deserialize(XmlReader.Create(stringReader));
		}
		finally
		{
			if (stringReader != null)
			{
				stringReader.Dispose();
			}
		}
		return result;
	}

	public static DownloadDataItem Deserialize(Stream s)
	{
		// The stream is read from its current position and is not closed here; the caller keeps
		// ownership of it.
		return (DownloadDataItem)DownloadDataItem.Serializer.Deserialize(XmlReader.Create(s));
	}

	public virtual bool SaveToFile(string fileName, out Exception exception)
	{
		exception = null;
		bool result;
		try
		{
			this.SaveToFile(fileName);
			result = true;
		}
		catch (Exception ex)
		{
			exception = ex;
			result = false;
		}
		return result;
	}

	public virtual void SaveToFile(string fileName)
	{
		StreamWriter streamWriter = null;
		try
		{
			string value = this.Serialize();
			FileInfo fileInfo = new FileInfo(fileName);
			// CreateText creates the file or overwrites an existing one, and WriteLine appends a
			// line break after the XML.
			streamWriter = fileInfo.CreateText();
			streamWriter.WriteLine(value);
			streamWriter.Close();
		}
		finally
		{
			if (streamWriter != null)
			{
				streamWriter.Dispose();
			}
		}
	}

	public static bool LoadFromFile(string fileName, out DownloadDataItem obj, out Exception exception)
	{
		exception = null;
		obj = null;
		bool result;
		try
		{
			obj = DownloadDataItem.LoadFromFile(fileName);
			result = true;
		}
		catch (Exception ex)
		{
			exception = ex;
			result = false;
		}
		return result;
	}

	public static bool LoadFromFile(string fileName, out DownloadDataItem obj)
	{
		Exception e;
		return DownloadDataItem.LoadFromFile(fileName, out obj, out e);
	}

	public static DownloadDataItem LoadFromFile(string fileName)
	{
		FileStream fileStream = null;
		StreamReader streamReader = null;
		DownloadDataItem result;
		try
		{
			// FileMode.Open throws if the file does not exist, which the bool overload reports as
			// false.
			fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			streamReader = new StreamReader(fileStream);
			string xml = streamReader.ReadToEnd();
			streamReader.Close();
			fileStream.Close();
			// The whole file is read into a string first and then parsed by the string overload,
			// so both paths share the same XML handling.
			result = DownloadDataItem.Deserialize(xml);
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Dispose();
			}
			if (streamReader != null)
			{
				streamReader.Dispose();
			}
		}
		return result;
	}
    public DownloadDataItem(NLog.Logger logger) : base(logger)
    {
        this.aq = logger;
    }
}
}
