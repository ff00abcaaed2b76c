using System;


namespace FFT
{
    /// <summary>
    /// Only the CONSUME_* names are const. The rest are static fields initialised in textual order,
    /// so any field built from another must stay below it or it sees null. Paths use backslashes
    /// and are relative.
    /// </summary>
    class Constants
    {
        // directories that are essential to know where to be
        public static String APPLICATION_MUTEX = @"Global\FFT";
        public static String APPLICATION_HELP_URL = "https://docs.example/fft_help_current/fft_help/index.html";
        /// <summary>
        /// Unit files are saved in this folder beneath the application base directory.
        /// </summary>
        public static String USERFILES_DIR = @"UserFiles";
        public static String CONFIG_FILE = @"FFT.xml";
        public static String CONFIG_CONFIGURATION = @"configuration";
        public static String CONFIG_SHOWSPLASH = @"ShowSplash";
        public static String CONFIG_USEMETRIC = @"UseMetric";
        public static String CONFIG_FBSELECTOR_DIMENSIONS = @"FBSelector";
        public static String CONFIG_FBEDITOR_DIMENSIONS = @"FBEditor";
        public static String CONFIG_JAVA_PATH = @"JavaHome";
        

        // new stuff - don't trust the old stuff
        public static String APP_DIR_FCCS = @"FCCS";
        public static String APP_DIR_CONSUME = @"CONSUME";
        public static String APP_DIR_FEPS = @"FEPS_2";
        public static String APP_DIR_PILES = @"PileCalculator_2";
        public static String APP_DIR_REPORTS = @"Reports";

        // also absolutely essential
        public static String FUELBED_DIR = APP_DIR_FCCS + @"\fuelbeds"; // old way
        /// <summary>
        /// Both user fuelbed names resolve to the same folder as the unit files.
        /// </summary>
        public static String FUELBED_DIR_USER = USERFILES_DIR;
        public static String FUELBED_DIR_USER_SHORT = USERFILES_DIR;

        // FCCS calculator 
        public static String CALCULATOR_FCCS = @"fuelbed.jar";
        /// <summary>
        /// A relative path built from two fields above, e.g. FCCS\fuelbed.jar.
        /// </summary>
        public static String CALCULATOR_FCCS_FULLPATH = APP_DIR_FCCS + @"\" + CALCULATOR_FCCS;

        // Piles calculator
        public static String CALCULATOR_PILES = @"pile_calc.jar";
        public static String CALCULATOR_PILES_FULLPATH = APP_DIR_PILES + @"\" + CALCULATOR_PILES;

        // all the results we could get in one place are in 00_results
        public static String RESULTS_DIR = @"00_results";
        /// <summary>
        /// Each results folder sits under the shared results folder, e.g. 00_results\fccs.
        /// </summary>
        public static String RESULTS_DIR_FCCS = RESULTS_DIR + @"\fccs";
        public static String RESULTS_DIR_CONSUME = RESULTS_DIR + @"\consume";
        public static String RESULTS_DIR_FEPS = RESULTS_DIR + @"\feps";
        public static String RESULTS_DIR_PILES = RESULTS_DIR + @"\pile_calculator";

        // these filenames are really more fixed
        public static String RESULTS_FILENAME_FCCS = @"fccs_summary.csv";
        public static String RESULTS_FILENAME_FCCS_METRIC = @"fccs_summary_metric.csv";
        /// <summary>
        /// Unlike the other FCCS files, this one lives under the FCCS application folder, not under
        /// the results folder.
        /// </summary>
        public static String RESULTS_FILENAME_FCCS_MOISTURE = APP_DIR_FCCS + @"\fccs_moisture.csv"; // this is not needed downstream of FCCS, but the Java program needs it!
        public static String RESULTS_FILENAME_FCCS_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS;
        public static String RESULTS_FILENAME_FCCS_LOADINGS = @"consume_loadings.csv";
        public static String RESULTS_FILENAME_FCCS_LOADINGS_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS_LOADINGS;
        public static String RESULTS_FILENAME_FCCS_ALL = @"fccs_all.csv";
        public static String RESULTS_FILENAME_FCCS_ALL_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS_ALL;
        public static String RESULTS_FILENAME_FCCS_FUELCHAR = @"fuel_characteristics_summary.csv";
        public static String RESULTS_FILENAME_FCCS_FUELCHAR_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS_FUELCHAR;
        public static String RESULTS_FILENAME_FCCS_POTENTIALS = @"potentials_summary.csv";
        public static String RESULTS_FILENAME_FCCS_POTENTIALS_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS_POTENTIALS;
        public static String RESULTS_FILENAME_FCCS_SFB = @"surface_fire_behavior_summary.csv";
        public static String RESULTS_FILENAME_FCCS_SFB_FULLPATH = RESULTS_DIR_FCCS + @"\" + RESULTS_FILENAME_FCCS_SFB;

        public static String RESULTS_FILENAME_CONSUME_FINAL = @"consume_all.csv";
        
        public static String RESULTS_FILENAME_CONSUME_NATURAL = @"consume_results_natural.csv";
        public static String RESULTS_FILENAME_CONSUME_ACTIVITY = @"consume_results_activity.csv";

        public static String RESULTS_FILENAME_CONSUME_FEPS_INPUT = @"feps_input_from_consume.csv";
        public static String RESULTS_FILENAME_FEPS_CONCATENATED = @"feps_all.csv";
        public static String RESULTS_FILENAME_FEPS_EMISSIONS = @"feps_out_hourly_emissions.csv";
        public static String RESULTS_FILENAME_FEPS_CONSUMPTION = @"feps_out_fractional_consumption.csv";
        /// <summary>
        /// Holds the same value as FEPS_GROWTH below.
        /// </summary>
        public static String RESULTS_FILENAME_FEPS_GROWTH = @"growth_out.csv";
        public static String RESULTS_FILENAME_FEPS_PLUME = @"feps_out_plume.csv";
        public static String RESULTS_FILENAME_FEPS_FULLPATH = RESULTS_DIR_FEPS + @"\" + RESULTS_FILENAME_FEPS_CONCATENATED;
        public static String REPORT_FILENAME_FEPS_HOURLYEMISSIONS = @"feps_hourly_emissions.pdf";
        public static String REPORT_FILENAME_FEPS_PLUME = @"feps_plume.pdf";
        public static String REPORT_FILENAME_FEPS_CONSUMPTION = @"feps_consumption.pdf";

        public static String RESULTS_FILENAME_CONSUME_FULLPATH = RESULTS_DIR_CONSUME + @"\" + RESULTS_FILENAME_CONSUME_FINAL;

        public static String RESULTS_FILENAME_PILES = @"pileGroupInputs_out.csv";
        public static String RESULTS_FILENAME_PILES_FULLPATH = RESULTS_DIR_PILES + @"\" + RESULTS_FILENAME_PILES;

        public static String CONSUME_INPUT = @"runconsume.csv";

        // FEPS filenames

        public static String FEPS_INPUT = @"runfeps.csv";
        public static String FEPS_INPUT_EMISSIONS = @"feps_emissions_input.csv";
        public static String FEPS_DIURNAL = @"diurnal_out.csv";
        public static String FEPS_GROWTH = @"growth_out.csv";
        public static String FEPS_CONCAT_SCRIPT = @"concat_feps_outputs.py"; // now obsolete, but used by PostCombineFeps

        // R script filenames
        public static String EVREPORT_DATA = @"evreportdata.csv"; // this moved to executable format

        // command file boolean shte
        public static String DO_METRIC = @"do_metric";

        // location of CONSUME 4 install that works on Windows
        public static String PYTHON_EXE = @"bin\python";

        // relative paths
        public static String CONSUME_LOADINGS_FILE_DEFAULT_RELATIVE = @"consume\input_data\fccs_loadings_1_458.csv";
        /// <summary>
        /// Evaluates to .\CONSUME\consume\input_data\fccs_loadings_1_458.csv. The leading .\ makes
        /// it relative to the working directory, not the executable's folder.
        /// </summary>
        public static String CONSUME_LOADINGS_FILE_DEFAULT = String.Format(@".\{0}\{1}", APP_DIR_CONSUME, CONSUME_LOADINGS_FILE_DEFAULT_RELATIVE);

        public static String HELP_FILE = @"FFTHelp.chm";
        public static String URL_DIGITAL_PHOTO_SERIES = "http://docs.example/nwfire/dps/";

        // misc stuff
        public static int MAX_COMMANDLINE_ERROR_LENGTH = 200;

        public static double FEPS_CO2_CUTOFF_PERCENTAGE = 0.0005;

        public static int MAX_LANDFIRE_NUMBER = 458; // we're doing this because some f/b IDs are out of range in this particular testing system

        // hilariously subtle technical debt exists in that CONSUME requires us to be insensitive to case
        public const String CONSUME_NATURAL = @"Natural";
        /// <summary>
        /// Being const, these values are copied into calling code at compile time. savebu uses the
        /// Western natural equation as a starting value before each fuelbed's own equation replaces
        /// it.
        /// </summary>
        public const String CONSUME_NATURAL_W = @"Natural (Western)";
        public const String CONSUME_NATURAL_S = @"Natural (Southern)";
        public const String CONSUME_NATURAL_B = @"Natural (Boreal)";
        public const String CONSUME_ACTIVITY = @"Activity";

        /* 
         * we're keeping these seasons vaguely in sync with www.firelab.org\static\data\reports\CONSUMEtool_GUI_1-1_ReportWriter_TechnicalSpec.pdf
         * Spring: February - April
         * Summer: June - August
         * Fall: October - December
         * Winter: December - February
         * These correspond to cutoff dates in the FCCS Moisture Calculator
           */
        public static String SEASON_SPRING = @"Spring";
        public static String SEASON_SUMMER = @"Summer";
        public static String SEASON_FALL = @"Fall";
        public static String SEASON_WINTER = @"Winter";

    }

}
