/*
 * A view model for an export dialog that decides whether a target file is needed and checks that
 * file before the dialog may close. Setting Operation also recomputes IsTargetFileNeeded, and the
 * export command is enabled or disabled from that flag, the file path and the name prefix.
 * ConfirmOnOK handles OK: when a file is needed it checks for a locked file, an existing file and
 * the path format. It reports each problem by setting a Show* flag to true and then straight back
 * to false, which pulses the bound view. The answer to the file-exists warning is read back from
 * WarningResult.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Common.Utility.IO;
using Welvidor.BelviLix.Controls;
using Welvidor.BelviLix.Interop.Utils;
using Welvidor.BelviLix.ViewModels.Utils;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Interfaces;
using Welvidor.WPFAPI.ViewModels.Utils;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace Welvidor.BelviLix.ViewModels
{
  public class EKlimaxExportVM : WindowVM, IConfirmOnExitVM
  {
    /// <summary>
    /// Restorable, so the chosen path comes back with saved state; the text field is read-only, so
    /// a path is entered only through the browse button.
    /// </summary>
    [RestorableProperty]
    public CRevBrowseEditAndButtonVM TargetFileBrowser { get; set; }

    public RelayCommand ExportCommand { get; private set; }
    
    public bool IsTargetFileNeeded
    { 
      get => PropertyValue(() => IsTargetFileNeeded); 
      set => SetPropertyValue(() => IsTargetFileNeeded, value); 
    }

    public bool PreselectionEnabled
    {
      get => PropertyValue(() => PreselectionEnabled);
      set => SetPropertyValue(() => PreselectionEnabled, value);
    }

    public string NamePrefix
    {
      get => PropertyValue(() => NamePrefix);
      set => SetPropertyValue(() => NamePrefix, value);
    }

    public CRevRevitAllowedCharactersRule NameRule
    {
      get => PropertyValue(() => NameRule);
      set => SetPropertyValue(() => NameRule, value);
    }

    public bool UsePartNumbers
    {
      get => PropertyValue(() => UsePartNumbers);
      set => SetPropertyValue(() => UsePartNumbers, value);
    }

    public bool ShowFileUsedError
    {
      get => PropertyValue(() => ShowFileUsedError);
      set => SetPropertyValue(() => ShowFileUsedError, value);
    }

    public bool ShowFileExistsWarning
    {
      get => PropertyValue(() => ShowFileExistsWarning);
      set => SetPropertyValue(() => ShowFileExistsWarning, value);
    }

    /// <summary>
    /// Answer to the file-exists warning, read by ConfirmOnOK right after the warning pulse; only
    /// No stops the close.
    /// </summary>
    public MessageBoxResult WarningResult
    {
      get => PropertyValue(() => WarningResult);
      set => SetPropertyValue(() => WarningResult, value);
    }

    public bool ShowFileError
    {
      get => PropertyValue(() => ShowFileError);
      set => SetPropertyValue(() => ShowFileError, value);
    }

    public string FileErrorText
    {
      get => PropertyValue(() => FileErrorText);
      set => SetPropertyValue(() => FileErrorText, value);
    }

    public bool ShowDinInfo
    {
      get => PropertyValue(() => ShowDinInfo);
      set => SetPropertyValue(() => ShowDinInfo, value);
    }

    /// <summary>
    /// Each assignment, including one from restored state, recomputes IsTargetFileNeeded: 1 makes
    /// it true, any other value makes it false.
    /// </summary>
    [RestorableProperty]
    public int Operation
    {
      get => PropertyValue(() => Operation);
      set
      {
        SetPropertyValue(() => Operation, value);
        IsTargetFileNeeded = Operation == 1;
      }
    }

    /// <summary>
    /// The value 1 is allowed only when preselection is enabled; the constructor and
    /// ApplyRestorableState enforce this.
    /// </summary>
    [RestorableProperty]
    public int Range
    {
      get => PropertyValue(() => Range);
      set => SetPropertyValue(() => Range, value);
    }

    public EKlimaxExportVM(string buttonText, bool preselectionEnabled) : base()
    {
      TargetFileBrowser = new CRevBrowseEditAndButtonVM(buttonText) { TextFieldReadOnly = true };
      // Assigned through the property so that IsTargetFileNeeded starts out true.
      Operation = 1;
      PreselectionEnabled = preselectionEnabled;
      NamePrefix = String.Empty;
      NameRule = new CRevRevitAllowedCharactersRule();
      UsePartNumbers = false;

      if (PreselectionEnabled)
      {
        Range = 1;
      }
      else
      {
        Range = 2;
      }

      ExportCommand = new RelayCommand(ExportCommandExec, CanExportCommandExec);
    }

    /// <summary>
    /// Saves Range before the base restore so that it can be put back. With preselection enabled,
    /// Range is always forced to 1. Without it, a restored 1 is replaced by the saved value: for
    /// example, the constructor set 2, the state holds 1, and Range ends as 2. Any other restored
    /// value is kept.
    /// </summary>
    public override void ApplyRestorableState(VMState state, string restorableVersion)
    {
      int r = Range;
      base.ApplyRestorableState(state, restorableVersion);

      if (PreselectionEnabled)
      {
        Range = 1;
      }
      else
      {
        if (Range == 1)
        {
          // if preselection is not enabled, the default value is not valid
          Range = r;
        }
      }
    }

    public bool ConfirmOnOK()
    {
      using MTraceFunc mTraceFunc = new MTraceFunc(MethodBase.GetCurrentMethod());

      string filename = TargetFileBrowser.TextField;

      // When no target file is needed, OK is always allowed without checking the path.
      if (!IsTargetFileNeeded)
      {
        return true;
      }

      try
      {
        if (System.IO.File.Exists(filename))
        {
          System.IO.FileInfo file = new System.IO.FileInfo(filename);
          if (file != null)
          {
            // A read-only or locked existing file gets the error pulse and blocks the close before
            // any overwrite question is asked.
            if (file.IsReadOnly || FileUtils.IsFileLocked(file))
            {
              // to refresh ui
              ShowFileUsedError = true;
              ShowFileUsedError = false;
              return false;
            }
          }

          // to refresh ui
          ShowFileExistsWarning = true;
          ShowFileExistsWarning = false;

          // Any answer other than No, Yes included, goes on to path validation.
          if (WarningResult == MessageBoxResult.No)
          {
            return false;
          }
        }

        // Returns an empty string when the path passes; otherwise the message is shown through
        // FileErrorText.
        string status = ValidateTargetFile();

        if (!String.IsNullOrEmpty(status))
        {
          // something wrong in form
          FileErrorText = status;

          // to refresh ui
          ShowFileError = true;
          ShowFileError = false;

          return false;
        }
      }
      catch (Exception ex)
      {
        // The exception is only logged; control falls through to the final return, so the dialog
        // closes.
        MTrace.WriteLine(MTrace.Error, "Exception: " + ex.Message.ToString());
      }
      return true;
    }

    public bool ConfirmOnCancel()
    {
      return true;
    }

    private void ExportCommandExec(object obj)
    {

    }

    /// <summary>
    /// The command is disabled while the view model is not in use, when a needed file path is
    /// empty, and, for Operation 1 without part numbers, when the prefix contains a forbidden
    /// character.
    /// </summary>
    private bool CanExportCommandExec(object obj)
    {
      if (!InUse) { return false; };

      string filename = TargetFileBrowser.TextField;
      if (IsTargetFileNeeded && string.IsNullOrEmpty(filename))
      {
        return false;
      }
      
      if (Operation == 1 && !UsePartNumbers)
      {
        // validate the file name prefix
        var reg = new Regex(@"^[^<&""]*$");
        if (!reg.IsMatch(NamePrefix))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Runs the checks in order and returns the localized message of the first one that fails, or
    /// an empty string. Path methods that throw on a malformed path fall to the catch and return
    /// the generic path message.
    /// </summary>
    private string ValidateTargetFile()
    {

      if (string.IsNullOrEmpty(TargetFileBrowser.TextField))
      {
        return CRevString.localStr(66426, "Erroneous target file path.");
      }

      string filename = TargetFileBrowser.TextField;
      try
      {
        string directoryName = System.IO.Path.GetDirectoryName(filename);
        // For a root path such as C:\ alone, GetDirectoryName returns null, and
        // Directory.Exists(null) is false, so the directory message is returned.
        if (!System.IO.Directory.Exists(directoryName))
        {
          return CRevString.localStr(66428, "Target file directory doesn't exist.");
        }

        string fileName = System.IO.Path.GetFileName(filename);
        if (string.IsNullOrEmpty(fileName))
        {
          return CRevString.localStr(66430, "Target file name must be given.");
        }

        string extension = System.IO.Path.GetExtension(filename);
        // An ordinal, case-sensitive comparison: "out.xml" passes, but "out.XML" and a path with
        // no extension are rejected.
        if (extension != ".xml")
        {
          return CRevString.localStr(66432, "The target file has invalid file extension.");
        }
      }
      catch (Exception)
      {
        return CRevString.localStr(66426, "Erroneous target file path."); ;
      }

      return string.Empty;
    }

  }
}
