// Stand-in for Brarito's StuRule.dll, the kiosk's STU rule, which is not to be had:
// returns the discs for sale listed in StuRule.xml beside the assembly.
using System;
using System.Data;
using System.IO;
using System.Reflection;

[assembly: AssemblyDefaultAlias("StuRule")]

public delegate void LogHandler(string message, Exception e);

public enum RuleExecutionMode
{
    Client
}

public class StuRule
{
    public LogHandler Logger { get; set; }

    public void Initialize(RuleExecutionMode mode)
    {
        Logger("StuRule initialized in " + mode + " mode", null);
    }

    public DataSet Execute(object[] parameters)
    {
        DataSet data = new DataSet("Discs");
        DataTable discs = data.Tables.Add("Disc");
        discs.Columns.Add("TitleID", typeof(long));
        discs.Columns.Add("OnHandCount", typeof(int));
        data.ReadXml(Path.ChangeExtension(GetType().Assembly.Location, "xml"));
        return data;
    }
}
