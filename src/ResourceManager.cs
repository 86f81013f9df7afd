using System;
using System.Collections;
using System.IO;

namespace Velravex
{
  /// <summary>
  /// Holds the loaded language files and looks up their texts.
  /// </summary>
  public class ResourceManager
  {
    private ArrayList m_Resources = new ArrayList();

    /// <summary>
    /// Reads every file in the folder; each file is one language.
    /// </summary>
    public void Load( string directory )
    {
      m_Resources.Clear();
      string[] files = Directory.GetFiles( directory );
      Array.Sort( files );
      for( int i = 0; i < files.Length; i++ ){
        m_Resources.Add( new ResourceFile( files[i] ) );
      }
    }

    public ArrayList GetAvailableResources()
    {
      return m_Resources;
    }

    /// <summary>
    /// Returns the text of key in the language, compared ignoring case. An unknown language or
    /// key gives the key itself back.
    /// </summary>
    public string Translate( string key, string languageCode )
    {
      for( int i = 0; i < m_Resources.Count; i++ ){
        ResourceFile file = (ResourceFile)m_Resources[i];
        if( String.Compare( file.LanguageCode, languageCode, true ) == 0 && file.Texts.ContainsKey( key ) ){
          return (string)file.Texts[key];
        }
      }
      return key;
    }
  }
}
