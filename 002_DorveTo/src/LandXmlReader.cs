using System.IO;
using System.Xml.Serialization;
using DorveTo.Core.Engine.Logic.Impl.LandXML;

internal static class LandXmlReader
{
    #region Public Methods

    public static LandXML Read( string pathToXmlData )
    {
	var landXmlSerializer = new XmlSerializer( typeof( LandXML ) );

	// A missing path throws and creates no file; read access alone opens a read-only file.
	// Shared read and write access lets other processes keep the file open.
	using ( var fileStream = File.Open( pathToXmlData, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
	using ( var reader = new NamespaceFreeXmlReader( fileStream ) )
	{
	    return ( LandXML )landXmlSerializer.Deserialize( reader );
	}
    }

    #endregion Public Methods
}
