using System.Collections;
using System.IO;
using System.Text;

namespace Velravex
{
  /// <summary>
  /// One language file: UTF-8, one KEY=Text a line, with LANGUAGE_CODE and LANGUAGE_NAME among
  /// the keys.
  /// </summary>
  public class ResourceFile
  {
    public string    LanguageCode;
    public string    LanguageName;
    public Hashtable Texts = new Hashtable();

    public ResourceFile( string fileName )
    {
      StreamReader reader = new StreamReader( fileName, Encoding.UTF8 );
      string line;
      while( (line = reader.ReadLine()) != null ){
        int pos = line.IndexOf( '=' );
        if( pos > 0 ){
          Texts[line.Substring( 0, pos )] = line.Substring( pos + 1 );
        }
      }
      reader.Close();
      LanguageCode = (string)Texts["LANGUAGE_CODE"];
      LanguageName = (string)Texts["LANGUAGE_NAME"];
    }
  }
}
