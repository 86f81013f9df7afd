/*
 * Tests the main window's backup files end to end: saving writes codes.sec and
 * metadata/metadata.txt, loading reads them back, and starting and exiting use the remembered
 * folders. Each test drives the window through Test's Click, Open and Close with a queue of dialog
 * answers. The answers must follow the order in which the window opens its dialogs, and the folder
 * path goes to the folder dialog. Expected bytes are built here independently, with Md5 producing
 * the checksum column.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Velravex;
using Xunit;

namespace SelreVel.Tests
{
  public class FileTests : Test
  {
    /// <summary>
    /// Base64 of the MD5 of the UTF-8 bytes, the form the checksum column is expected in; UTF-8
    /// matters for names such as Jörg.
    /// </summary>
    private static string Md5( string text )
    {
      return Convert.ToBase64String( MD5.Create().ComputeHash( Encoding.UTF8.GetBytes( text ) ) );
    }

    private string Meta( string dir )
    {
      return Path.Combine( dir, "metadata", "metadata.txt" );
    }

    private string Codes( string dir )
    {
      return Path.Combine( dir, "codes.sec" );
    }

    /// <summary>
    /// Saves Jörg (5678) and Zoë (0123) under master key 1234 to the local backup in m_Dir.
    /// </summary>
    private void SaveTwoRows()
    {
      OpenWith( "Jörg", "5678", "Zoë", "0123" );
      Click( m_Form, "menuItemBackup", m_Dir, DialogResult.OK );
    }

    /// <summary>
    /// Opens a new window and loads the local backup in m_Dir with the given master key.
    /// </summary>
    private ArrayList Load( params object[] answers )
    {
      if( m_Form != null ){
        Close();
      }
      Open();
      ArrayList all = new ArrayList();
      // The folder dialog opens first, so the folder goes ahead of the caller's answers.
      all.Add( m_Dir );
      all.AddRange( answers );
      return Click( m_Form, "menuItemOpenBackup", all.ToArray() );
    }

    [Fact]
    public void SaveLocallyWritesCodesAndMetadataByteForByte()
    {
      OpenWith( "Jörg", "5678", "Zoë", "0123" );
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_SAVED" ) }, Click( m_Form, "linkLabelCreateBackup", m_Dir, DialogResult.OK ).ToArray() );

      MemoryStream codes = new MemoryStream();
      // Slot 0 holds the master key 1234, and the next slots hold the user keys in row order, each
      // digit in a low nibble with 0xA above. The remaining 57 slots are 0xAAAAAAAA. That gives 60
      // slots of 4 bytes, 240 bytes, in the byte order BitConverter writes.
      UInt32[] slots = { 0xAAAA1234, 0xAAAA5678, 0xAAAA0123 };
      for( int i = 0; i < 60; i++ ){
        codes.Write( BitConverter.GetBytes( i < slots.Length ? slots[i] : 0xAAAAAAAA ), 0, 4 );
      }
      Assert.Equal( codes.ToArray(), File.ReadAllBytes( Codes( m_Dir ) ) );
      // There is one tab-separated row per user, with the MD5 of first, last and company name
      // joined. A row of empty names follows, whose checksum covers all keys joined: 1234, 5678
      // and 0123 give 123456780123. GetBytes adds no byte order mark, so the file must have none.
      string meta = "FirstName\tLastName\tCompany\tChecksum\r\n"
                  + "Jörg\tLast\tCompany\t" + Md5( "JörgLastCompany" ) + "\r\n"
                  + "Zoë\tLast\tCompany\t" + Md5( "ZoëLastCompany" ) + "\r\n"
                  + "\t\t\t" + Md5( "123456780123" ) + "\r\n";
      Assert.Equal( Encoding.UTF8.GetBytes( meta ), File.ReadAllBytes( Meta( m_Dir ) ) );
      Assert.Equal( Tr( "ACTIONS_BACKUPVALID_SAVEBACKUP" ), ((LinkLabel)Field( m_Form, "linkLabelCreateBackup" )).Text );
      Assert.Equal( 1, ((Label)Field( m_Form, "labelImageBackup" )).ImageIndex );
    }

    [Fact]
    public void SaveWritesNothingForAWrongLengthKeyOrAStrangeFolderDeclined()
    {
      RegistryValue( "LastSDLocation", m_Dir );
      OpenWith( "Anna", "5678" );
      // LastSDLocation points at m_Dir, so choosing the same folder for the backup brings up the
      // strange-location question; No stops before anything is written.
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_STRANGE_BACKUPLOCATION" ) }, Click( m_Form, "menuItemBackup", m_Dir, DialogResult.No ).ToArray() );
      Click( m_Form, "menuItemSetMasterCode", "12345", DialogResult.Yes );
      Assert.Equal( new object[]{ Tr( "MSG_INVALID_KEYS" ) }, Click( m_Form, "menuItemBackup", DialogResult.OK ).ToArray() );
      Assert.Empty( Directory.GetFileSystemEntries( m_Dir ) );
    }

    [Fact]
    public void SaveToSDCardAsksAboutTheBackupFolderThenWrites()
    {
      RegistryValue( "LastBackupLocation", m_Dir );
      OpenWith( "Anna", "5678" );
      // The remembered backup folder is m_Dir, so saving to the card in the same folder asks
      // first; Yes goes on to write.
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_STRANGE_SDLOCATION" ), Tr( "MSG_SAVED" ) }, Click( m_Form, "menuItemSaveToSD", m_Dir, DialogResult.Yes, DialogResult.OK ).ToArray() );
      Assert.Equal( 240, File.ReadAllBytes( Codes( m_Dir ) ).Length );
      Assert.True( File.Exists( Meta( m_Dir ) ) );
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_STRANGE_SDLOCATION" ) }, Click( m_Form, "linkLabelSaveToSDCard", m_Dir, DialogResult.No ).ToArray() );
    }

    [Fact]
    public void LoadGivesBackTheSavedRowsAfterTheRightMasterKey()
    {
      SaveTwoRows();
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_MK_ENTERKEYFORFILE" ) }, Load( "1234" ).ToArray() );
      Assert.Equal( 2, Grid.Items.Count );
      Assert.Equal( "Jörg,Last,Company,5678,0", Row( 0 ) );
      Assert.Equal( "Zoë,Last,Company,0123,0", Row( 1 ) );
      Assert.Equal( Tr( "ACTIONS_MKVALID_MKCHANGE" ), ((LinkLabel)Field( m_Form, "linkLabelMasterKey" )).Text );
    }

    [Fact]
    public void LoadWithAWrongMasterKeyKeepsTheGrid()
    {
      SaveTwoRows();
      Type( "Anna", "Last", "Company", "4444", "4444" );
      Click( m_Form, "buttonSaveRecord" );
      // The grid has a third row that is not in the file; a wrong master key for the file leaves
      // all three rows in place.
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_MK_ENTERKEYFORFILE" ), Tr( "MSG_INVALID_MASTERCODE_FOR_FILE" ) }, Click( m_Form, "menuItemOpenBackup", m_Dir, "4321", DialogResult.OK ).ToArray() );
      Assert.Equal( 3, Grid.Items.Count );
    }

    [Fact]
    public void LoadAsksOnAChecksumMismatchAndKeepsTheNamesOnlyOnYes()
    {
      SaveTwoRows();
      // Replacing the keys checksum with that of other keys makes metadata.txt disagree with
      // codes.sec while both stay readable.
      string meta = File.ReadAllText( Meta( m_Dir ) ).Replace( Md5( "123456780123" ), Md5( "123456780124" ) );
      File.WriteAllText( Meta( m_Dir ), meta );
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_MK_ENTERKEYFORFILE" ), Tr( "MSG_META_MISMATCH" ) }, Load( "1234", DialogResult.Yes ).ToArray() );
      Assert.Equal( "Zoë,Last,Company,0123,0", Row( 1 ) );
      // No drops the names, which then read as the unknown text, while the key still loads.
      Load( "1234", DialogResult.No );
      string unknown = Tr( "GRID_VALUE_UNKNOWN" );
      Assert.Equal( unknown + "," + unknown + "," + unknown + ",0123,0", Row( 1 ) );
    }

    [Fact]
    public void LoadReportsMissingOrShortFiles()
    {
      SaveTwoRows();
      File.Delete( Meta( m_Dir ) );
      // A missing metadata file is reported before the master key prompt, and the keys still load
      // with unknown names.
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_METAFILE_MISSING" ), Tr( "MSG_MK_ENTERKEYFORFILE" ) }, Load( DialogResult.OK, "1234" ).ToArray() );
      string unknown = Tr( "GRID_VALUE_UNKNOWN" );
      Assert.Equal( unknown + "," + unknown + "," + unknown + ",5678,0", Row( 0 ) );

      File.WriteAllBytes( Codes( m_Dir ), new byte[100] );
      // 100 bytes is short of the 240 a full file holds. The corrupt message comes third, after
      // the folder dialog and the missing-metadata message.
      Assert.Equal( Tr( "MSG_CODEFILE_CORRUPT" ), Load( DialogResult.OK, DialogResult.OK )[2] );
      File.Delete( Codes( m_Dir ) );
      // Without codes.sec, its message follows the folder dialog directly, ahead of any metadata
      // message.
      Assert.Equal( Tr( "MSG_KEYFILE_MISSING" ), Load( DialogResult.OK )[1] );
    }

    [Fact]
    public void StartOffersToReloadTheRememberedBackup()
    {
      SaveTwoRows();
      Close();
      // SaveTwoRows left m_Dir as the remembered backup folder, so opening offers to reload it.
      Assert.Equal( new object[]{ Tr( "MSG_RELOAD_BACKUP" ), Tr( "MSG_MK_ENTERKEYFORFILE" ) }, Open( DialogResult.Yes, "1234" ).ToArray() );
      Assert.Equal( "Zoë,Last,Company,0123,0", Row( 1 ) );

      Close();
      RegistryValue( "LastBackupLocation", Path.Combine( m_Dir, "gone" ) );
      Assert.Empty( Open() );
      Assert.Equal( Tr( "ACTIONS_BACKUPINVALID_SAVEBACKUP" ), ((LinkLabel)Field( m_Form, "linkLabelCreateBackup" )).Text );
    }

    [Fact]
    public void ExitStoresTheSettingsAndOffersToSaveAChange()
    {
      string sd = Path.Combine( m_Dir, "sd" );
      Directory.CreateDirectory( sd );
      OpenWith( "Anna", "5678" );
      Click( m_Form, "menuItemSaveToSD", sd, DialogResult.OK );
      Click( m_Form, "menuItemBackup", m_Dir, DialogResult.OK );
      Type( "Bob", "Last", "Company", "6789", "6789" );
      Click( m_Form, "buttonSaveRecord" );
      Assert.Equal( new object[]{ Tr( "MSG_DATA_MODIFIED_SAVE" ), "Browse For Folder", Tr( "MSG_SAVED" ) }, Click( m_Form, "menuItemExit", DialogResult.Yes, m_Dir, DialogResult.OK ).ToArray() );
      m_Form = null;
      // Header, two users and the checksum row.
      Assert.Equal( 4, File.ReadAllLines( Meta( m_Dir ) ).Length );
      RegistryKey key = Settings();
      Assert.Equal( new object[]{ sd, m_Dir, "EN" }, new object[]{ key.GetValue( "LastSDLocation" ), key.GetValue( "LastBackupLocation" ), key.GetValue( "Language" ) } );
      key.Close();
    }
  }
}
