/*
 * Wraps a single line of general settings and passes it to the base item, whose Parser holds the
 * values. RegisterParameters declares the keys it recognises, and the properties read them back as
 * typed values; only Level can be changed. GetContent returns the parser's current text as one
 * line, so the output shows whatever the parser now holds.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectGeneralParameters(string line) : SwanProjectFileItem(line)
{
    #region Parameters

    /// <summary>
    /// LEVEL is the only key with a setter; every other property in this class is read-only.
    /// </summary>
    public double? Level
    {
        get => Parser.GetParameter<double?>("LEVEL");
        set => Parser.SetParameter("LEVEL", value);
    }

    public double? North
    {
        get => Parser.GetParameter<double?>("NOR");
    }

    public double? Depth
    {
        get => Parser.GetParameter<double?>("DEPMIN");
    }

    public double? MaxErrorMSG
    {
        get => Parser.GetParameter<double?>("MAXMES");
    }

    public double? MaxError
    {
        get => Parser.GetParameter<double?>("MAXERR");
    }

    public double? GravitationalAcceleration
    {
        get => Parser.GetParameter<double?>("GRAV");
    }

    public double? WaterDensity
    {
        get => Parser.GetParameter<double?>("RHO");
    }

    public double? MaxWindDragCoef
    {
        get => Parser.GetParameter<double?>("CDCAP");
    }

    public double? WaveHeightDifference
    {
        get => Parser.GetParameter<double?>("HSRERR");
    }

    public bool? IsOutputBasedOnTrueEnergy
    {
        get => Parser.GetParameter<bool?>("INRHOG");
    }

    /// <summary>
    /// Registered without a name, so it is looked up by its type rather than by a key string.
    /// </summary>
    public SwanConventionDirection ConventionDirection
    {
        get => Parser.GetParameter<SwanConventionDirection>();
    }

    public int? PowerHighFrequencyTail
    {
        get => Parser.GetParameter<int?>("PWTAIL");
    }

    public double? MaxFroude
    {
        get => Parser.GetParameter<double?>("FROUDMAX");
    }

    public int? RefPrintFile
    {
        get => Parser.GetParameter<int?>("PRINTF");
    }

    public int? RefTestOutputFile
    {
        get => Parser.GetParameter<int?>("PRTEST");
    }

    #endregion Parameters

    #region Lines and Items

    public override string[] GetContent()
    {
        return new string[] { Parser.Content };
    }

    /// <summary>
    /// Keys are registered in a different order from the properties above. PWTAIL, PRINTF and
    /// PRTEST are integers and INRHOG is a boolean. The rest are doubles, apart from the direction
    /// convention, which is registered by type.
    /// </summary>
    protected override void RegisterParameters()
    {
        Parser.AddParameter<double?>("HSRERR")
              .AddParameter<double?>("LEVEL")
              .AddParameter<double?>("NOR")
              .AddParameter<double?>("DEPMIN")
              .AddParameter<double?>("GRAV")
              .AddParameter<double?>("MAXERR")
              .AddParameter<double?>("MAXMES")
              .AddParameter<double?>("CDCAP")
              .AddParameter<double?>("RHO")
              .AddParameter<bool?>("INRHOG")
              .AddParameter<int?>("PWTAIL")
              .AddParameter<double?>("FROUDMAX")
              .AddParameter<int?>("PRINTF")
              .AddParameter<int?>("PRTEST")
              .AddParameter<SwanConventionDirection>();
    }

    #endregion Lines and Items
}
