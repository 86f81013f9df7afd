/*
 * Tests the main window's language menu, the install-on-card copy, the version message and a
 * manual that cannot be opened. Language switching is checked against a German file read directly
 * with ResourceFile. The card copy is checked by loading the copied program in a separate
 * application domain.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Velravex;
using Xunit;

namespace SelreVel.Tests
{
  public class ProgramTests : Test
  {
    /// <summary>
    /// Finds the language submenu item by its shown text; returns null when no loaded language has
    /// that name.
    /// </summary>
    private MenuItem Language( string name )
    {
      foreach( MenuItem item in ((MenuItem)Field( m_Form, "menuItemLanguages" )).MenuItems ){
        if( item.Text == name ){
          return item;
        }
      }
      return null;
    }

    [Fact]
    public void ChoosingDeutschTranslatesTheWindowAndIsKeptForTheNextStart()
    {
      ResourceFile de = new ResourceFile( Path.Combine( ExeDir, "languages", "DE.txt" ) );
      Open();
      Language( "Deutsch" ).PerformClick();
      Assert.Equal( de.Texts["MENU_FILE"], m_Form.Menu.MenuItems[0].Text );
      Assert.Equal( de.Texts["GRID_HEADER_COMPANY"], Grid.Columns[3].Text );
      Assert.Equal( de.Texts["PROP_FNAME"], ((Label)Field( m_Form, "labelFirstName" )).Text );
      Assert.Equal( de.Texts["ACTIONS_MKINVALID_MKCREATE"], ((LinkLabel)Field( m_Form, "linkLabelMasterKey" )).Text );
      Assert.Equal( de.Texts["PROP_ADD"], ((Button)Field( m_Form, "buttonSaveRecord" )).Text );

      Close();
      MainForm.SetResourceLanguage( "EN" );
      Open();
      // The new window is still German although the static language was reset to EN, so the choice
      // outlasts the window.
      Assert.Equal( de.Texts["MENU_FILE"], m_Form.Menu.MenuItems[0].Text );
      // After a click on an item naming no loaded language, the language is expected to be EN.
      Call( m_Form, "menuItemLanguage_Click", new MenuItem( "Klingon" ), EventArgs.Empty );
      Assert.Equal( "EN", MainForm.g_Language );
    }

    [Fact]
    public void InstallCopiesTheProgramLanguagesAndManualsOntoTheCard()
    {
      Open();
      Assert.Equal( new object[]{ "Browse For Folder", Tr( "MSG_INSTALL_OK" ) }, Click( m_Form, "menuItemInstallAppOnSDCard", m_Dir, DialogResult.OK ).ToArray() );
      Assert.True( Directory.Exists( Path.Combine( m_Dir, "metadata" ) ) );
      // The exe is copied byte for byte into bin, beside languages and manuals; help_EN.pdf is the
      // only manual expected.
      Assert.Equal( File.ReadAllBytes( typeof(MainForm).Assembly.Location ), File.ReadAllBytes( Path.Combine( m_Dir, "bin", "SelreVel.exe" ) ) );
      Assert.Equal( new string[]{ "DE.txt", "EN.txt" }, Names( Path.Combine( m_Dir, "bin", "languages" ) ) );
      Assert.Equal( new string[]{ "help_EN.pdf" }, Names( Path.Combine( m_Dir, "bin", "manuals" ) ) );

      AppDomainSetup setup = new AppDomainSetup();
      setup.ApplicationBase = Path.Combine( m_Dir, "bin" );
      // The domain's base is the card's bin folder, so the copied program and what it needs are
      // resolved from the card. Reading the grid's image list from its resources shows the copy
      // loads there.
      AppDomain card = AppDomain.CreateDomain( "card", null, setup );
      CardReader reader = (CardReader)card.CreateInstanceFromAndUnwrap( typeof(CardReader).Assembly.Location, typeof(CardReader).FullName );
      Assert.Equal( "ImageListStreamer", reader.Read( Path.Combine( setup.ApplicationBase, "SelreVel.exe" ), "imageListGrid.ImageStream" ) );
      AppDomain.Unload( card );
    }

    /// <summary>
    /// Reads a window resource of the copy on the card, in a domain that sees only the card's files.
    /// </summary>
    public class CardReader : MarshalByRefObject
    {
      public string Read( string exe, string name )
      {
        return new System.Resources.ResourceManager( "Velravex.MainForm", System.Reflection.Assembly.LoadFrom( exe ) ).GetObject( name ).GetType().Name;
      }
    }

    /// <summary>
    /// Sorted names make the comparison independent of the order Directory.GetFiles returns.
    /// </summary>
    private static string[] Names( string dir )
    {
      string[] files = Directory.GetFiles( dir );
      for( int i = 0; i < files.Length; i++ ){
        files[i] = Path.GetFileName( files[i] );
      }
      Array.Sort( files );
      return files;
    }

    [Fact]
    public void VersionShowsTheVersionUnderItsCaption()
    {
      string caption = null;
      // Records the caption and closes the dialog; it takes the place of the plain answer, which
      // would record the message text instead.
      Answer read = delegate( Form form ){
        caption = form.Text;
        form.DialogResult = DialogResult.OK;
      };
      Open();
      Click( m_Form, "menuItemDisplayVersion", read );
      Assert.Equal( Tr( "APP_VERSION_CAPTION" ), caption );
      // A plain answer records the message body, read through the message box's msgbox_text field.
      Assert.Equal( new object[]{ "Version 1.2" }, Click( m_Form, "menuItemDisplayVersion", DialogResult.OK ).ToArray() );
    }

    [Fact]
    public void ManualThatCannotBeOpenedSaysSo()
    {
      Open();
      Assert.Equal( new object[]{ Tr( "APP_HELP_NOTFOUND" ) }, Click( m_Form, "menuItemDisplayHelp", DialogResult.OK ).ToArray() );
    }
  }
}
