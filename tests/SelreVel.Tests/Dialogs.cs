using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Velravex;
using Xunit;

namespace SelreVel.Tests
{
  public delegate void Answer( Form form );

  /// <summary>
  /// Answers the modal dialogs a job opens, in order, from a timer on the test's thread: a
  /// DialogResult closes it, a string is typed into MasterKeyForm or chosen in the folder dialog,
  /// an Answer does what it says. Shown lists each message text or dialog title; a dialog with no
  /// answer left is cancelled.
  /// </summary>
  public class Dialogs : IDisposable
  {
    public ArrayList Shown = new ArrayList();
    private Queue m_Answers;
    private Timer m_Timer = new Timer();

    public Dialogs( params object[] answers )
    {
      m_Answers = new Queue( answers );
      m_Timer.Interval = 50;
      m_Timer.Tick += new EventHandler( Tick );
      m_Timer.Start();
    }

    private void Tick( object sender, EventArgs e )
    {
      foreach( Form form in Application.OpenForms ){
        if( !form.Modal || !form.Visible ){
          continue;
        }
        object answer = m_Answers.Count > 0 ? m_Answers.Dequeue() : DialogResult.Cancel;
        if( answer is Answer ){
          ((Answer)answer)( form );
          return;
        }
        FieldInfo text = form.GetType().GetField( "msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance );
        Shown.Add( text != null ? text.GetValue( form ) : form.Text );
        if( answer is DialogResult ){
          form.DialogResult = (DialogResult)answer;
        }else if( form is MasterKeyForm ){
          ((TextBox)Test.Field( form, "textBoxMasterKey" )).Text = (string)answer;
          ((Button)form.AcceptButton).PerformClick();
        }else{
          FolderBrowserDialog dialog = (FolderBrowserDialog)Test.Field( form, "owner" );
          dialog.SelectedPath = (string)answer;
          foreach( Control c in form.Controls ){
            if( c.Text == "OK" ){
              ((Button)c).PerformClick();
            }
          }
        }
        return;
      }
    }

    public void Dispose()
    {
      m_Timer.Dispose();
    }
  }

  /// <summary>
  /// Base of every test: languages loaded from beside the exe in English, the program's registry
  /// values cleared for the test and put back afterwards, a temporary folder.
  /// </summary>
  public class Test : IDisposable
  {
    public static string[] Values = { "LastSDLocation", "LastBackupLocation", "Language" };
    public static string   ExeDir = Path.GetDirectoryName( typeof(MainForm).Assembly.Location );
    private Hashtable m_Saved = new Hashtable();
    public  string    m_Dir;
    public  MainForm  m_Form;

    public Test()
    {
      RegistryKey key = Settings();
      for( int i = 0; i < Values.Length; i++ ){
        m_Saved[Values[i]] = key.GetValue( Values[i] );
        key.DeleteValue( Values[i], false );
      }
      key.Close();
      MainForm.GetResourceManager().Load( Path.Combine( ExeDir, "languages" ) );
      MainForm.SetResourceLanguage( "EN" );
      m_Dir = Path.Combine( Path.GetTempPath(), "selrevel-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( m_Dir );
    }

    public ListView Grid { get{ return (ListView)Field( m_Form, "listView" ); } }

    public TextBox Box( string name )
    {
      return (TextBox)Field( m_Form, name );
    }

    public void Type( string first, string last, string company, string key, string retype )
    {
      Box( "textBoxFirstName" ).Text   = first;
      Box( "textBoxLastName" ).Text    = last;
      Box( "textBoxCompanyName" ).Text = company;
      Box( "textBoxKey" ).Text         = key;
      Box( "textBoxRetypeKey" ).Text   = retype;
    }

    /// <summary>
    /// Opens the window with master key 1234 and the rows given as first name and key.
    /// </summary>
    public void OpenWith( params string[] rows )
    {
      Open();
      Click( m_Form, "menuItemSetMasterCode", "1234" );
      for( int i = 0; i < rows.Length; i += 2 ){
        Type( rows[i], "Last", "Company", rows[i + 1], rows[i + 1] );
        Click( m_Form, "buttonSaveRecord" );
      }
    }

    public string Row( int index )
    {
      ListViewItem item = Grid.Items[index];
      return item.SubItems[1].Text + "," + item.SubItems[2].Text + "," + item.SubItems[3].Text + "," + item.Tag + "," + item.ImageIndex;
    }

    /// <summary>
    /// Shows the main window as Main does, answering the dialogs its Load opens.
    /// </summary>
    public ArrayList Open( params object[] answers )
    {
      using( Dialogs dialogs = new Dialogs( answers ) ){
        m_Form = new MainForm();
        m_Form.Show();
        return dialogs.Shown;
      }
    }

    /// <summary>
    /// Closes the main window as the user does, answering the dialogs its closing opens.
    /// </summary>
    public ArrayList Close( params object[] answers )
    {
      using( Dialogs dialogs = new Dialogs( answers ) ){
        m_Form.Close();
        m_Form = null;
        return dialogs.Shown;
      }
    }

    public void Dispose()
    {
      if( m_Form != null ){
        Close( DialogResult.No );
      }
      RegistryKey key = Settings();
      for( int i = 0; i < Values.Length; i++ ){
        if( m_Saved[Values[i]] != null ){
          key.SetValue( Values[i], m_Saved[Values[i]] );
        }else{
          key.DeleteValue( Values[i], false );
        }
      }
      key.Close();
      Directory.Delete( m_Dir, true );
    }

    public static RegistryKey Settings()
    {
      return Registry.CurrentUser.CreateSubKey( "software\\velravex\\SelreVel" );
    }

    public static void RegistryValue( string name, string value )
    {
      RegistryKey key = Settings();
      key.SetValue( name, value );
      key.Close();
    }

    public static string Tr( string key )
    {
      return MainForm.GetResourceManager().Translate( key, MainForm.g_Language );
    }

    public static object Field( object o, string name )
    {
      return o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance ).GetValue( o );
    }

    public static object Call( object o, string name, params object[] args )
    {
      return o.GetType().GetMethod( name, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( o, args );
    }

    /// <summary>
    /// Clicks a menu item, button or link of the form, answering its dialogs; returns what they showed.
    /// </summary>
    public static ArrayList Click( Form form, string control, params object[] answers )
    {
      using( Dialogs dialogs = new Dialogs( answers ) ){
        object c = Field( form, control );
        if( c is MenuItem ){
          ((MenuItem)c).PerformClick();
        }else if( c is LinkLabel ){
          LinkLabel link = (LinkLabel)c;
          Call( link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs( link.Links[0] ) );
        }else{
          ((Button)c).PerformClick();
        }
        return dialogs.Shown;
      }
    }
  }
}
