/*
 * Holds one shared static handle per logging table, each built from a schema-qualified table name.
 * Initialize must run before any getter is used; until then every getter throws
 * ApplicationException instead of returning null.
 */
using System;

namespace Nornenia.DB
{
    public class DBLoggingTables
    {
        public DBLoggingTables()
        {
        }

        private static IP_SETUP_VERSION _SetupVersionTab = null;

        public static IP_SETUP_VERSION SetupVersionTab
        {
            get
            {
                // Copying the field into a local means the null check and the return use the same
                // reference, even if Initialize runs again in between.
                var result = _SetupVersionTab;

                if (result == null)
                    throw new ApplicationException(ERROR_MESSAGE_1);

                return result;
            }
        }


        private static IP_SCRIPT _ScriptTab = null;

        public static IP_SCRIPT ScriptTab
        {
            get
            {
                var result = _ScriptTab;

                if (result == null)
                    throw new ApplicationException(ERROR_MESSAGE_1);

                return result;
            }
        }


        private static IP_SCRIPT_DETAILS _ScriptDetailsTab = null;

        public static IP_SCRIPT_DETAILS ScriptDetailsTab
        {
            get
            {
                var result = _ScriptDetailsTab;

                if (result == null)
                    throw new ApplicationException(ERROR_MESSAGE_1);

                return result;
            }
        }

        private static IP_SCRIPT_PACKAGE _ScriptPackageTab = null;

        public static IP_SCRIPT_PACKAGE ScriptPackageTab
        {
            get
            {
                var result = _ScriptPackageTab;

                if (result == null)
                    throw new ApplicationException(ERROR_MESSAGE_1);

                return result;
            }
        }



        /// <summary>
        /// All four getters use this message when a table handle has not been set.
        /// </summary>
        private static string ERROR_MESSAGE_1 = "Ошибка в программе: не определён объект DBLoggingTables (не инициализирован DBLoggingInformer)";



        /// <summary>
        /// Each table name gets the schema and a dot in front, so schema LOG gives LOG.IP_SCRIPT.
        /// Calling this again replaces all four handles.
        /// </summary>
        public static void Initialize(string defaultSchema)
        {
            _SetupVersionTab = new IP_SETUP_VERSION(defaultSchema + ".IP_SETUP_VERSION");
            _ScriptTab = new IP_SCRIPT(defaultSchema + ".IP_SCRIPT");
            _ScriptDetailsTab = new IP_SCRIPT_DETAILS(defaultSchema + ".IP_SCRIPT_DETAILS");
            _ScriptPackageTab = new IP_SCRIPT_PACKAGE(defaultSchema + ".IP_SCRIPT_PACKAGE");
        }
    }
}
