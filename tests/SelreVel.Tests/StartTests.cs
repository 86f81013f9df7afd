/*
 * Runs the application's entry point and checks, from inside its message loop, that the main
 * window shows English texts and lists both languages.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Velravex;
using Xunit;

namespace SelreVel.Tests
{
  public class StartTests : Test
  {
    [Fact]
    public void MainShowsTheWindowInEnglishAndListsEveryLanguage()
    {
      MainForm.GetResourceManager().Load( m_Dir );
      ResourceFile en = new ResourceFile( Path.Combine( ExeDir, "languages", "EN.txt" ) );
      string file = null, firstName = null, languages = "";
      Timer timer = new Timer();
      // The tick only runs once Main's message loop is up, so the form exists; closing it ends the
      // loop and lets Invoke return.
      timer.Tick += delegate {
        timer.Stop();
        Form form = Application.OpenForms[0];
        file = form.Menu.MenuItems[0].Text;
        firstName = ((Label)Field( form, "labelFirstName" )).Text;
        foreach( MenuItem item in ((MenuItem)Field( form, "menuItemLanguages" )).MenuItems ){
          languages += item.Text + ";";
        }
        form.Close();
      };
      timer.Start();
      // Main is non-public, hence reflection; this call blocks until the form closes.
      typeof(MainForm).GetMethod( "Main", BindingFlags.NonPublic | BindingFlags.Static ).Invoke( null, null );
      Assert.Equal( en.Texts["MENU_FILE"], file );
      Assert.Equal( en.Texts["PROP_FNAME"], firstName );
      // Each item appends a semicolon, so two items give "Deutsch;English;".
      Assert.Equal( "Deutsch;English;", languages );
    }
  }
}
