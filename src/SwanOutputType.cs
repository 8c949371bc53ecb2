using System;
using System.Runtime.Serialization;
using OndeoSystems.Em2s;

namespace BriraTra.Swip.Swan;

#region Enumerations

/// <summary>
/// Type of the output
/// </summary>
[DataContract(Namespace = @"http://schemas.BriraTra.com/swan/1.0.0")]
public enum SwanOutputType
{
    /// <summary>
    /// Average absolute wave period
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "AverageAbsolutePeriod")]
    PER,

    /// <summary>
    ///  Average relative wave period
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "AverageRelativeAbsolutePeriod")]
    RPER,

    /// <summary>
    ///  Absolute wave period at the bottom
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "BottomWavePeriod")]
    TMBOT,

    /// <summary>
    /// Direction of the energy transport
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "DirectionOfEnergyTansport")]
    TDIR,

    /// <summary>
    /// Directional spreading
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "DirectionalSpreading")]
    DSPR,

    /// <summary>
    /// Energy dissipation per unit time
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "EnergyDissipationPerUnitTime")]
    DISS,

    /// <summary>
    /// Directions and magnitudes of wave energy transport
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "EnergyTransport")]
    TRANSP,

    /// <summary>
    /// Fraction of breaking waves
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "FractionOfBreakers")]
    QB,

    /// <summary>
    /// Gradient (wave height times wave number) of radiation stresses
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "GradientOfRadationStresses")]
    FOR,

    /// <summary>
    /// Mean absolute wave period (sigma -1 periods)
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanAbsoluteWavePeriod")]
    TMM10,

    /// <summary>
    /// Mean absolute wave period (m0/m1)
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanAbsoluteWavePeriodTM01")]
    TM01,

    /// <summary>
    /// Mean absolute wave period (sigma 0 periods)
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanAbsoluteWavePeriodTM02")]
    TM02,

    /// <summary>
    /// Mean relative wave period
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanRelativeWavePeriod")]
    RTMM10,

    /// <summary>
    /// Mean relative wave period (m0/m0-1)
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanRelativeWavePeriodTM01")]
    RTM01,
        
    /// <summary>
    /// Mean water level elevation induced by wave setup
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanWaterLevelElevationInducedByRadiationStresses")]
    SETUP,

    /// <summary>
    /// Mean wave direction
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanWaveDirection")]
    DIR,

    /// <summary>
    /// Mean wavelength
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "MeanWavelength")]
    WLEN,

    /// <summary>
    /// Normal directions of the energy transport
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "NormalDirectionToWaveCrest")]
    PDIR,

    /// <summary>
    /// Normalized frequency width of spectrum
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "NormalizedFrequencyWidthOfSpectrum")]
    FSPR,

    /// <summary>
    /// Numerical losses of energy during the last propagation step (due to numerical dissipation, diffraction or refraction)
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "NumericalLossEnergy")]
    LEAK,

    /// <summary>
    /// Peakedness parameter of spectrum squared
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "PeakednessWaveSpectrum")]
    QP,

    /// <summary>
    /// Relative peak period
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "RelativePeakPeriod")]
    RTP,

    /// <summary>
    /// Relative peak wael period using a parabolic fit through three points around the peak in the spectral density
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "RelativePeakPeriodParabolic")]
    TPS,

    /// <summary>
    /// Root mean square value of the maxima of the horizontal orbital motion (half the difference between the rms maximum
    /// and the rms minimum of the velocity defined as the root mean square of the (horizontal) orbital velocity near the bed
    /// over a wave period).
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "RootMeanSquareValueOfMaximaOrbitalMotion")]
    UBOT,

    /// <summary>
    /// Root mean square value of orbital motion near bottom
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "RootMeanSquareValueOfOrbitalMotionNearBottom")]
    URMS,

    /// <summary>
    /// Significant wae height of the low-frequency part of the spectrum
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "SignicantWaveHeightLowFrequencyPart")]
    HSWELL,

    /// <summary>
    /// Significant wave height, m units
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "SignificantWaveHeight")]
    HS,

    /// <summary>
    /// Steepness-Randonmes ration
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "SteepnessRandomnessRatio")]
    BFI,

    /// <summary>
    /// Flow velocity, in m/s
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "Velocity")]
    VEL,

    /// <summary>
    /// Depth of water layer, in m
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "WaterDepth")]
    DEP,

    /// <summary>
    /// Water level
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "WaterLevel")]
    WATL,

    /// <summary>
    /// Wave steepness (in 1/m units) based on the peak period and the significant wave height
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "WaveSteepness")]
    STEE,

    /// <summary>
    /// X- and y-components of wind velocity at 10 m height, in m/s
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(Entities.EntitiesResources), "WindVelocity")]
    WIND
}

/// <summary>
/// Supported type of grids in the computed result
/// </summary>
[DataContract(Namespace = @"http://schemas.BriraTra.com/swan/1.0.0")]
public enum SwanReadGridTypes
{
    /// <summary>
    /// 2d positions set
    /// </summary>
    [EnumMember]
    COOR,

    /// <summary>
    /// Unstructured coordinates of grid points
    /// </summary>
    [EnumMember]
    UNSTRUC,

    /// <summary>
    /// Bathymetry values on the computational grid
    /// </summary>
    [EnumMember]
    BOT,

    /// <summary>
    /// Water levels on the coomputation grid due to setup, tides etc
    /// </summary>
    [EnumMember]
    WLEV,

    /// <summary>
    /// Current velocities on the computation grid due to tides, flow, etc
    /// </summary>
    [EnumMember]
    CUR,

    /// <summary>
    /// Wind velocities on the computation grid at a 10 meter height
    /// </summary>
    [EnumMember]
    WI,

    /// <summary>
    /// Frequency bins
    /// </summary>
    [EnumMember]
    FR,

    /// <summary>
    /// Directions of computation
    /// </summary>
    [EnumMember]
    NPLA,
}

/// <summary>
/// Type of the SWAN run
/// </summary>
[DataContract(Namespace = @"http://schemas.BriraTra.com/swan/1.0.0")]
public enum SwanRunTypes
{
    /// <summary>
    /// Steady state computations
    /// </summary>
    [EnumMember]
    Stationary,

    /// <summary>
    /// Unsteady computations
    /// </summary>
    [EnumMember]
    NONSTAT
}

/// <summary>
/// Type of the wave boundary condition 
/// </summary>
[DataContract(Namespace = @"http://schemas.BriraTra.com/swan/1.0.0")]
public enum SwanWaveBoundaryType
{
    /// <summary>
    /// Imposed single spectrum
    /// </summary>
    [EnumMember]
    Imposed,
    /// <summary>
    /// SWAN local computations
    /// </summary>
    [EnumMember]
    Swan,
    /// <summary>
    /// SWAN local
    /// </summary>
    [EnumMember]
    Wham,
    /// <summary>
    /// Ww3 global
    /// </summary>
    [EnumMember]
    Ww3
}

#endregion
