/*
 * Fills the writer side of the SDF converter with stubs: both write methods throw
 * NotSupportedException, no file extensions are offered, and the format name, description and
 * compatibility id are empty strings.
 */
using System;
using System.Collections.Generic;
using CYLEBEX.FileConverters.Core;


namespace CYLEBEX.FileConverters.SdfReader
{
  public class LinSdfWriter: IDataWriter
  {
    public void WriteData(Core.CompatibilityObjects.ObjectItem netData)
    {
      throw new NotSupportedException();
    }

    public string GetTextData(Core.CompatibilityObjects.ObjectItem netData)
    {
      throw new NotSupportedException();
    }

    public List<string> SupportedExtensions
    {
      // A new empty list is returned on each call, so a caller matching files by extension finds
      // nothing here.
      get { return new List<string>(); }
    }

    public string DataFormatName
    {
      get { return ""; }
    }

    public string DataFormatDescription
    {
      get { return ""; }
    }

    public string CompatibilityId
    {
      get { return ""; }
    }

    public string FileName
    { get; set; }

    public event StatusUpdateDelegate StatusUpdate;
    public event EventHandler ConversionStarted;
    public event EventHandler ConversionFailed;
    public event EventHandler ConversionComplete;
  }
}
