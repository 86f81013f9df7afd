/*
 * Exercises the main window's records and master key through reflection. It covers setting and
 * changing the key, the key boxes' limits and colours, and adding, updating, deleting and sorting
 * rows. It also covers duplicate and capacity checks and the private helpers that pack keys into
 * 32-bit values. State is built with Open or OpenWith, which sets master key 1234. Dialogs are
 * answered through Click's queue in the order the window opens them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velravex;
using Xunit;

namespace SelreVel.Tests
{
  public class RecordTests : Test
  {
    [Fact]
    public void SetMasterKeyRejectsAShortKeyAndAcceptsAValidOne()
    {
      Open();
      LinkLabel link = (LinkLabel)Field( m_Form, "linkLabelMasterKey" );
      // Three digits are too short: the dialog closes, then the too-short message follows, and the
      // link keeps its create text.
      Assert.Equal( new object[]{ Tr( "MK_TITLE" ), Tr( "MSG_MK_TOOSHORT" ) }, Click( m_Form, "menuItemSetMasterCode", "123" ).ToArray() );
      Assert.Equal( Tr( "ACTIONS_MKINVALID_MKCREATE" ), link.Text );
      // Without a master key the key boxes allow eight characters, the same limit as the master
      // key dialog.
      Assert.Equal( 8, Box( "textBoxKey" ).MaxLength );

      Assert.Equal( new object[]{ Tr( "MK_TITLE" ) }, Click( m_Form, "linkLabelMasterKey", "12345" ).ToArray() );
      Assert.Equal( Tr( "ACTIONS_MKVALID_MKCHANGE" ), link.Text );
      Assert.Equal( 1, ((Label)Field( m_Form, "labelImageMasterKey" )).ImageIndex );
      Assert.Equal( 5, Box( "textBoxKey" ).MaxLength );
      Assert.Equal( 5, Box( "textBoxRetypeKey" ).MaxLength );
    }

    [Fact]
    public void ChangingTheMasterKeyLengthClearsTheUserKeysOnlyOnYes()
    {
      OpenWith( "Anna", "5678" );
      // Six digits differ from the four-digit key, so the length question comes. No keeps the old
      // key, its length limit and the row's key.
      Assert.Equal( new object[]{ Tr( "MK_TITLE" ), Tr( "MSG_MK_CHLEN" ) }, Click( m_Form, "menuItemSetMasterCode", "123456", DialogResult.No ).ToArray() );
      Assert.Equal( 4, Box( "textBoxKey" ).MaxLength );
      Assert.Equal( "Anna,Last,Company,5678,0", Row( 0 ) );

      Click( m_Form, "menuItemBackup", m_Dir, DialogResult.OK );
      Click( m_Form, "menuItemSetMasterCode", "123456", DialogResult.Yes );
      Assert.Equal( 6, Box( "textBoxKey" ).MaxLength );
      // Yes empties each user key: the key column is blank, the image index is 1 and the row is
      // red.
      Assert.Equal( "Anna,Last,Company,,1", Row( 0 ) );
      Assert.Equal( Color.Red, Grid.Items[0].ForeColor );
      Assert.Equal( new object[]{ Tr( "MSG_DATA_MODIFIED_SAVE" ) }, Close( DialogResult.No ).ToArray() );
    }

    [Fact]
    public void MasterKeyDialogShowsTheKeyAndRejectsLeadingWhitespaceAndNonDigits()
    {
      string shown = null;
      bool okForSpace = true, okForEmpty = false;
      // Reads the preset text and checks OK for a leading space and for an empty box. It then sets
      // m_MasterKey straight to a spaced value and closes with OK. This skips the OK click
      // handler, so the main window gets the unchecked value.
      Answer leadingSpace = delegate( Form form ){
        TextBox box = (TextBox)Field( form, "textBoxMasterKey" );
        shown = box.Text;
        box.Text = " 1234";
        okForSpace = ((Button)form.AcceptButton).Enabled;
        box.Text = "";
        okForEmpty = ((Button)form.AcceptButton).Enabled;
        ((MasterKeyForm)form).m_MasterKey = " 5678";
        form.DialogResult = DialogResult.OK;
      };
      OpenWith();
      // An Answer records nothing in Shown, so only the main window's own rejection appears.
      Assert.Equal( new object[]{ Tr( "MSG_MK_INVALID" ) }, Click( m_Form, "menuItemSetMasterCode", leadingSpace ).ToArray() );
      Assert.Equal( "1234", shown );
      Assert.False( okForSpace );
      Assert.True( okForEmpty );
      Assert.Equal( 4, Box( "textBoxKey" ).MaxLength );
    }

    [Fact]
    public void AddItemColoursTheKeyBoxesAndAddsTheRow()
    {
      OpenWith();
      Type( "Jörg", "Müller", "ACME", "12", "" );
      Click( m_Form, "menuItemAddItem" );
      Assert.Equal( "", Box( "textBoxFirstName" ).Text );
      Box( "textBoxKey" ).Text = "56";
      // Key colours: too short is (255,128,128), full length without a matching retype is
      // (255,192,128), and a matching retype is (128,255,128). Save stays disabled until the
      // retype matches.
      Assert.Equal( Color.FromArgb( 255, 128, 128 ).ToArgb(), Box( "textBoxKey" ).BackColor.ToArgb() );
      Type( "Jörg", "Müller", "ACME", "5678", "" );
      Assert.Equal( Color.FromArgb( 255, 192, 128 ).ToArgb(), Box( "textBoxKey" ).BackColor.ToArgb() );
      Assert.False( ((Button)Field( m_Form, "buttonSaveRecord" )).Enabled );
      Box( "textBoxRetypeKey" ).Text = "5678";
      Assert.Equal( Color.FromArgb( 128, 255, 128 ).ToArgb(), Box( "textBoxKey" ).BackColor.ToArgb() );
      Assert.Equal( Tr( "PROP_ADD" ), ((Button)Field( m_Form, "buttonSaveRecord" )).Text );

      // Adding a new row shows no dialog, the row is black, and the fields clear for the next
      // entry.
      Assert.Empty( Click( m_Form, "buttonSaveRecord" ) );
      Assert.Equal( "Jörg,Müller,ACME,5678,0", Row( 0 ) );
      Assert.Equal( Color.Black, Grid.Items[0].ForeColor );
      Assert.Equal( "", Box( "textBoxFirstName" ).Text + Box( "textBoxKey" ).Text + Box( "textBoxRetypeKey" ).Text );
    }

    [Fact]
    public void AddItemRefusesAKeyInUseAndASixtiethUser()
    {
      OpenWith( "Anna", "5678" );
      Type( "Bob", "Last", "Company", "5678", "5678" );
      Assert.Equal( new object[]{ Tr( "MSG_CODEALREADYEXISTS" ) }, Click( m_Form, "buttonSaveRecord", DialogResult.OK ).ToArray() );
      Type( "Bob", "Last", "Company", "1234", "1234" );
      // The master key 1234 counts as a key in use, just like another user's key.
      Assert.Equal( new object[]{ Tr( "MSG_CODEALREADYEXISTS" ) }, Click( m_Form, "buttonSaveRecord", DialogResult.OK ).ToArray() );
      Assert.Single( Grid.Items );

      // Adding 58 rows straight through AddGridItem brings the grid to 59 users. The 60th is
      // refused, matching the 59 user slots left beside the master key in codes.sec's 60.
      for( int i = 1; i < 59; i++ ){
        Call( m_Form, "AddGridItem", "User", "Last", "Company", (2000 + i).ToString() );
      }
      Type( "Bob", "Last", "Company", "9999", "9999" );
      Assert.Equal( new object[]{ Tr( "MSG_MAX_USERS" ) }, Click( m_Form, "buttonSaveRecord", DialogResult.OK ).ToArray() );
      Assert.Equal( 59, Grid.Items.Count );
    }

    [Fact]
    public void SelectingARowFillsTheFieldsAndSaveUpdatesIt()
    {
      OpenWith( "Anna", "5678", "Bob", "6789" );
      // Selecting a row fills the fields, retype included, and the save button becomes Update.
      Grid.Items[1].Selected = true;
      Assert.Equal( "Bob", Box( "textBoxFirstName" ).Text );
      Assert.Equal( "6789", Box( "textBoxRetypeKey" ).Text );
      Assert.Equal( Tr( "PROP_UPDATE" ), ((Button)Field( m_Form, "buttonSaveRecord" )).Text );

      Box( "textBoxCompanyName" ).Text = "Other";
      Assert.Empty( Click( m_Form, "buttonSaveRecord" ) );
      Assert.Equal( "Bob,Last,Other,6789,0", Row( 1 ) );
      Assert.Equal( 2, Grid.Items.Count );
    }

    [Fact]
    public void DeleteRemovesTheSelectedRows()
    {
      OpenWith( "Anna", "5678", "Bob", "6789", "Carl", "7890" );
      Grid.Items[0].Selected = true;
      Assert.True( ((Button)Field( m_Form, "buttonDelete" )).Enabled );
      Click( m_Form, "buttonDelete" );
      Assert.Equal( "Bob", Grid.Items[0].SubItems[1].Text );

      Click( m_Form, "menuItemBackup", m_Dir, DialogResult.OK );
      Grid.Items[0].Selected = true;
      Grid.Items[1].Selected = true;
      // With two rows selected, the fields and the Delete button are disabled, yet the Delete menu
      // item removes both rows.
      Assert.False( Box( "textBoxFirstName" ).Enabled );
      Assert.False( ((Button)Field( m_Form, "buttonDelete" )).Enabled );
      Click( m_Form, "menuItemDeleteItem" );
      Assert.Empty( Grid.Items );
      Assert.True( Box( "textBoxFirstName" ).Enabled );
      Assert.Equal( new object[]{ Tr( "MSG_DATA_MODIFIED_SAVE" ) }, Close( DialogResult.No ).ToArray() );
    }

    [Fact]
    public void ClickingAColumnHeaderSortsItAscendingThenDescendingIgnoringCase()
    {
      OpenWith( "bob", "5678", "Carl", "6789", "anna", "7890" );
      // OnColumnClick is protected, so it is called through reflection. Column 1 is first name,
      // sorted ignoring case, and a second click reverses the order.
      Call( Grid, "OnColumnClick", new ColumnClickEventArgs( 1 ) );
      Assert.Equal( "anna,bob,Carl", Grid.Items[0].SubItems[1].Text + "," + Grid.Items[1].SubItems[1].Text + "," + Grid.Items[2].SubItems[1].Text );
      Call( Grid, "OnColumnClick", new ColumnClickEventArgs( 1 ) );
      Assert.Equal( "Carl,bob,anna", Grid.Items[0].SubItems[1].Text + "," + Grid.Items[1].SubItems[1].Text + "," + Grid.Items[2].SubItems[1].Text );
    }

    [Fact]
    public void SaveIsEnabledOnlyForANumericKeyOfTheMasterKeyLengthEqualToItsRetype()
    {
      Open();
      Button save = (Button)Field( m_Form, "buttonSaveRecord" );
      Type( "Anna", "Last", "Company", "5678", "5678" );
      Assert.False( save.Enabled );
      Click( m_Form, "menuItemSetMasterCode", "1234" );
      Type( "Anna", "Last", "Company", "5678", "5678" );
      Assert.True( save.Enabled );
      // Each case breaks one rule: the retype differs, a non-digit appears, or the key is one
      // digit short.
      Type( "Anna", "Last", "Company", "5678", "5679" );
      Assert.False( save.Enabled );
      Type( "Anna", "Last", "Company", "56a8", "56a8" );
      Assert.False( save.Enabled );
      Type( "Anna", "Last", "Company", "567", "567" );
      Assert.False( save.Enabled );
    }

    [Fact]
    public void DoesCodeAlreadyExistSkipsTheSelectedRowButNotTheMasterKey()
    {
      OpenWith( "Anna", "5678", "Bob", "6789" );
      Grid.Items[0].Selected = true;
      // The selected row's own key is not a clash, so an update can keep it; the master key and
      // the other rows' keys do clash.
      Assert.False( (bool)Call( m_Form, "DoesCodeAlreadyExist", "5678" ) );
      Assert.True( (bool)Call( m_Form, "DoesCodeAlreadyExist", "6789" ) );
      Assert.True( (bool)Call( m_Form, "DoesCodeAlreadyExist", "1234" ) );
      Assert.False( (bool)Call( m_Form, "DoesCodeAlreadyExist", "4321" ) );
    }

    [Fact]
    public void KeysPackIntoFourBitDigitsAndBack()
    {
      Open();
      // Each digit takes four bits, first digit highest, in the low nibbles, and unused nibbles
      // are 0xA. So 0123 gives 0xAAAA0123, eight digits fill all 32 bits, and the empty key gives
      // 0xAAAAAAAA. Decoding drops the 0xA nibbles.
      Assert.Equal( 0xAAAA0123u, (UInt32)Call( m_Form, "KeyStringToDWORD", "0123" ) );
      Assert.Equal( 0x12345678u, (UInt32)Call( m_Form, "KeyStringToDWORD", "12345678" ) );
      Assert.Equal( 0xAAAAAAAAu, (UInt32)Call( m_Form, "KeyStringToDWORD", "" ) );
      Assert.Equal( "0123", Call( m_Form, "DWORDToKeyString", 0xAAAA0123u ) );
      Assert.Equal( "12345678", Call( m_Form, "DWORDToKeyString", 0x12345678u ) );
      Assert.Equal( "", Call( m_Form, "DWORDToKeyString", 0xAAAAAAAAu ) );
    }

    [Fact]
    public void IsNumericTakesDigitsAloneAndTheEmptyString()
    {
      Assert.True( MainForm.isnumeric( "0123" ) );
      // The empty string counts as numeric, which is why an empty master key box enables OK; a
      // leading space does not count.
      Assert.True( MainForm.isnumeric( "" ) );
      Assert.False( MainForm.isnumeric( "12a4" ) );
      Assert.False( MainForm.isnumeric( " 123" ) );
    }
  }
}
