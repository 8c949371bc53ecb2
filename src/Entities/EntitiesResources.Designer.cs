namespace BriraTra.Swip.Swan.Entities {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, comme ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EntitiesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EntitiesResources() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BriraTra.Swip.Swan.Entities.EntitiesResources", typeof(EntitiesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période absolue moyenne du premier ordre.
        /// </summary>
        internal static string AverageAbsolutePeriod {
            get {
                return ResourceManager.GetString("AverageAbsolutePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période absolue semi-moyenne (Hmo).
        /// </summary>
        internal static string AverageRelativeAbsolutePeriod {
            get {
                return ResourceManager.GetString("AverageRelativeAbsolutePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période de vagues près du fond.
        /// </summary>
        internal static string BottomWavePeriod {
            get {
                return ResourceManager.GetString("BottomWavePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coefficient d&apos;étalement directionnel.
        /// </summary>
        internal static string CoefDirectionalSpreading {
            get {
                return ResourceManager.GetString("CoefDirectionalSpreading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Etalement directionnel à une fréquence fixe.
        /// </summary>
        internal static string DirectionalSpreading {
            get {
                return ResourceManager.GetString("DirectionalSpreading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direction des vagues indiquant perpendiculairement le transport de l&apos;énergie.
        /// </summary>
        internal static string DirectionOfEnergyTansport {
            get {
                return ResourceManager.GetString("DirectionOfEnergyTansport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dissipation d&apos;énergie par unité de temps.
        /// </summary>
        internal static string EnergyDissipationPerUnitTime {
            get {
                return ResourceManager.GetString("EnergyDissipationPerUnitTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Transport d&apos;énergie.
        /// </summary>
        internal static string EnergyTransport {
            get {
                return ResourceManager.GetString("EnergyTransport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fraction de vagues déferlantes.
        /// </summary>
        internal static string FractionOfBreakers {
            get {
                return ResourceManager.GetString("FractionOfBreakers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gradient des contraintes de radiation.
        /// </summary>
        internal static string GradientOfRadationStresses {
            get {
                return ResourceManager.GetString("GradientOfRadationStresses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Grid.
        /// </summary>
        internal static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le domaine de la grille doit être spécifié.
        /// </summary>
        internal static string GridDomainMustBeSpecified {
            get {
                return ResourceManager.GetString("GridDomainMustBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période moyenne absolue.
        /// </summary>
        internal static string MeanAbsoluteWavePeriod {
            get {
                return ResourceManager.GetString("MeanAbsoluteWavePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période moyenne absolue des vagues T (-1,0).
        /// </summary>
        internal static string MeanAbsoluteWavePeriodTM01 {
            get {
                return ResourceManager.GetString("MeanAbsoluteWavePeriodTM01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période moyenne absolue des vagues T (2,0).
        /// </summary>
        internal static string MeanAbsoluteWavePeriodTM02 {
            get {
                return ResourceManager.GetString("MeanAbsoluteWavePeriodTM02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période moyenne relative absolue des vagues.
        /// </summary>
        internal static string MeanRelativeWavePeriod {
            get {
                return ResourceManager.GetString("MeanRelativeWavePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période moyenne absolue des vagues T (-1,0).
        /// </summary>
        internal static string MeanRelativeWavePeriodTM01 {
            get {
                return ResourceManager.GetString("MeanRelativeWavePeriodTM01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Elévation du niveau d&apos;eau moyen induite par le courant de radiation.
        /// </summary>
        internal static string MeanWaterLevelElevationInducedByRadiationStresses {
            get {
                return ResourceManager.GetString("MeanWaterLevelElevationInducedByRadiationStresses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direction moyenne des vagues.
        /// </summary>
        internal static string MeanWaveDirection {
            get {
                return ResourceManager.GetString("MeanWaveDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Longueur des vagues moyennes.
        /// </summary>
        internal static string MeanWavelength {
            get {
                return ResourceManager.GetString("MeanWavelength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direction perpendiculaire au front d&apos;onde.
        /// </summary>
        internal static string NormalDirectionToWaveCrest {
            get {
                return ResourceManager.GetString("NormalDirectionToWaveCrest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Largeur de fréquence normalisée du spectre.
        /// </summary>
        internal static string NormalizedFrequencyWidthOfSpectrum {
            get {
                return ResourceManager.GetString("NormalizedFrequencyWidthOfSpectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Perte numérique.
        /// </summary>
        internal static string NumericalLossEnergy {
            get {
                return ResourceManager.GetString("NumericalLossEnergy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pointe du spectre d&apos;énergie.
        /// </summary>
        internal static string PeakednessWaveSpectrum {
            get {
                return ResourceManager.GetString("PeakednessWaveSpectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période du spectre d&apos;énergie.
        /// </summary>
        internal static string PeriodEnergySpectrum {
            get {
                return ResourceManager.GetString("PeriodEnergySpectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période relative de pointe des spectres d&apos;onde.
        /// </summary>
        internal static string RelativePeakPeriod {
            get {
                return ResourceManager.GetString("RelativePeakPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Période relative Parabolique de pointe des spectres d&apos;onde.
        /// </summary>
        internal static string RelativePeakPeriodParabolic {
            get {
                return ResourceManager.GetString("RelativePeakPeriodParabolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur rms des maximas de motion orbitale.
        /// </summary>
        internal static string RootMeanSquareValueOfMaximaOrbitalMotion {
            get {
                return ResourceManager.GetString("RootMeanSquareValueOfMaximaOrbitalMotion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rms des mouvements orbitaux des vagues près du fond.
        /// </summary>
        internal static string RootMeanSquareValueOfOrbitalMotionNearBottom {
            get {
                return ResourceManager.GetString("RootMeanSquareValueOfOrbitalMotionNearBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hauteur de vague significative de la basse fréquence.
        /// </summary>
        internal static string SignicantWaveHeightLowFrequencyPart {
            get {
                return ResourceManager.GetString("SignicantWaveHeightLowFrequencyPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hauteur de vague significative.
        /// </summary>
        internal static string SignificantWaveHeight {
            get {
                return ResourceManager.GetString("SignificantWaveHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ratio de pentes et caractère arbitraire.
        /// </summary>
        internal static string SteepnessRandomnessRatio {
            get {
                return ResourceManager.GetString("SteepnessRandomnessRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le domaine swan doit être spécifié.
        /// </summary>
        internal static string SwanDomainMustBeSpecified {
            get {
                return ResourceManager.GetString("SwanDomainMustBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vélocité des particules horizontales à la surface.
        /// </summary>
        internal static string Velocity {
            get {
                return ResourceManager.GetString("Velocity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Profondeur de l&apos;eau.
        /// </summary>
        internal static string WaterDepth {
            get {
                return ResourceManager.GetString("WaterDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Niveau d&apos;eau.
        /// </summary>
        internal static string WaterLevel {
            get {
                return ResourceManager.GetString("WaterLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direction des vagues indiquant perpendiculairement la crête de la vague.
        /// </summary>
        internal static string WaveDirection {
            get {
                return ResourceManager.GetString("WaveDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hauteur significative des vagues.
        /// </summary>
        internal static string WaveHeight {
            get {
                return ResourceManager.GetString("WaveHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pente moyenne des vagues.
        /// </summary>
        internal static string WaveSteepness {
            get {
                return ResourceManager.GetString("WaveSteepness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vélocité du vent.
        /// </summary>
        internal static string WindVelocity {
            get {
                return ResourceManager.GetString("WindVelocity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une valeur exacte a été spécifié pour une grille non structurée dans le groupe d&apos;entrée forcing.
        /// </summary>
        internal static string WrongForcingInputGrid {
            get {
                return ResourceManager.GetString("WrongForcingInputGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le niveau non structuré ne peut être supporté par une interpolation planaire.
        /// </summary>
        internal static string WrongInterpolation {
            get {
                return ResourceManager.GetString("WrongInterpolation", resourceCulture);
            }
        }
    }
}
