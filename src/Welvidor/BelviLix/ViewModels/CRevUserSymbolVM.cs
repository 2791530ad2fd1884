/*
 * Lists the .rfa files of a symbol folder by name and lets the user copy a family file in or
 * delete ticked ones. After each change, read rebuilds Symbols from the folder, so the list
 * follows the disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The user symbols of a dataset, family files in its symbol folder: Add copies the family file
    /// named in the browse field into it, Remove deletes the ticked symbols.
    /// </summary>
    public class CRevUserSymbolVM : WindowVM
    {
        public CRevUserSymbolVM(String symbolFolder, String userSymbolFolder)
        {
            m_symbolFolder = symbolFolder;
            // The field starts at userSymbolFolder, or empty when that is null, and browses for a
            // file.
            SymbolBrowser = new CRevBrowseEditAndButtonVM("Browse...") { BrowseType = BrowsePathType.bt_File, TextField = userSymbolFolder ?? "" };
            AddCommand = new RelayCommand(o => add());
            RemoveCommand = new RelayCommand(o => remove());
            read();
        }

        public CRevBrowseEditAndButtonVM SymbolBrowser { get; }

        public List<SimpleItemVM> Symbols
        {
            get => PropertyValue(() => Symbols);
            private set => SetPropertyValue(() => Symbols, value);
        }

        public RelayCommand AddCommand { get; }

        public RelayCommand RemoveCommand { get; }

        private void add()
        {
            // An empty path or a file that does not exist ends Add with nothing changed.
            if (!File.Exists(SymbolBrowser.TextField))
            {
                return;
            }
            // The folder is made if needed; the copy keeps the file's name and overwrites a symbol
            // of the same name.
            Directory.CreateDirectory(m_symbolFolder);
            File.Copy(SymbolBrowser.TextField, Path.Combine(m_symbolFolder, Path.GetFileName(SymbolBrowser.TextField)), true);
            read();
        }

        private void remove()
        {
            foreach (SimpleItemVM symbol in Symbols.Where(s => s.IsSelected))
            {
                // The path is rebuilt as the item's text plus .rfa, undoing what read strips, so
                // item "X" deletes X.rfa.
                File.Delete(Path.Combine(m_symbolFolder, symbol.Text1 + ".rfa"));
            }
            read();
        }

        private void read()
        {
            // Without the folder the list is empty, not null, so remove can still enumerate it.
            Symbols = Directory.Exists(m_symbolFolder)
                ? Directory.GetFiles(m_symbolFolder, "*.rfa").Select(f => new SimpleItemVM(Path.GetFileNameWithoutExtension(f))).OrderBy(s => s).ToList()
                : new List<SimpleItemVM>();
        }

        private readonly String m_symbolFolder;
    }
}
