/*
 * Declares the keyword sets used by the model's configuration as data-contract enums, so each
 * value is serialized by its member name under one shared contract namespace.
 */
namespace BriraTra.Swip.Swan
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Values are implicit, numbered from zero in declaration order, so reordering or inserting
    /// members changes their integer values while the serialized names stay the same.
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanBoundaryInitialKeyWord
    {
        /// <summary>
        /// An EnumMember without a Value is serialized as the member name itself, so renaming a
        /// member changes its serialized form.
        /// </summary>
        [EnumMember]
        INIT,
        [EnumMember]
        BOUND,
        [EnumMember]
        BOUNDSPEC,
        [EnumMember]
        BOUNDNEST1,
        [EnumMember]
        BOUNDNEST2,
        [EnumMember]
        BOUNDNEST3
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanBoundarySideSegment
    {
        [EnumMember]
        SIDE,
        [EnumMember]
        SEGM
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanComputedFrequency
    {
        [EnumMember]
        ABS,
        [EnumMember]
        REL
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanConventionDirection
    {
        [EnumMember]
        Nautical,
        [EnumMember]
        Cartesian
    }

    /// <summary>
    /// TwoDim is 0, the default of an uninitialized field of this type.
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanDimentionalTypes
    {
        [EnumMember]
        TwoDim,
        [EnumMember]
        OneDim
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanDurationTimeStep
    {
        [EnumMember]
        SEC,
        [EnumMember]
        MIN,
        [EnumMember]
        HR,
        [EnumMember]
        DAY
    }

    /// <summary>
    /// Three members, valued 0 to 2; a cast from any other integer still compiles and yields a
    /// value matching no member.
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridComputeType
    {
        [EnumMember]
        CURV,
        [EnumMember]
        REG,
        [EnumMember]
        UNSTRUC
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridFileKeywords
    {
        [EnumMember]
        CGRID,
        [EnumMember]
        EXC,
        [EnumMember]
        READGRID,
        [EnumMember]
        INPGRID,
        [EnumMember]
        READ
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridFormatDatasReader
    {
        [EnumMember]
        FRE,
        [EnumMember]
        FOR,
        [EnumMember]
        UNF
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridGeneratorUnstruct
    {
        [EnumMember]
        ADC,
        [EnumMember]
        TRIA,
        [EnumMember]
        EASY
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridInputType
    {
        [EnumMember]
        BOT,
        [EnumMember]
        WLEV,
        [EnumMember]
        WI,
        [EnumMember]
        NPLA
    }

    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    public enum SwanGridSpectralOption
    {
        /// <summary>
        /// SEC also appears in SwanDurationTimeStep; the two are distinct types, so a value of one
        /// cannot be assigned to the other without a cast.
        /// </summary>
        [EnumMember]
        SEC,
        [EnumMember]
        CIR
    }
}
