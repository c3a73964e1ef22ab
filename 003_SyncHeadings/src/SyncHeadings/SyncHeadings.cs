/*
 * Copies a topic's description into its print, help and web headings through the library's topic
 * service, logging every decision. The constructor builds the logger and reads the library
 * configuration and database name from the event arguments. It then creates the application
 * context, obtains the authentication and topic services, and optionally logs in at once.
 * Synchronize checks the login and loads one topic by id. For each requested heading it decides
 * whether to fill, skip or overwrite it, and it saves the topic only if something changed and the
 * topic is not a template. Log message texts are mutable format strings, and changing either log
 * file setting rebuilds the logger.
 */
using System;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Services;
using Belbedor.API.Dto;
using BelbedorExtensibility;
using NLog;
using LogLevel = NLog.LogLevel;
using PluginLogger;
using Belbedor.API.Configuration;

namespace SyncHeadings
{
    /// <summary>
    /// Synchronizes headings with topic description
    /// </summary>
    /// <remarks>This Plug-in for the Authoring Live Library is used to set the three type of headings to
    /// the object's description if the heading is empty. If the heading is not blank then
    /// that heading is skipped unless overwriting existing headings is requested.
    /// </remarks>
    public class SyncHeadings
    {
        #region Fields

        private const string loggerName = "SyncHeadingsLogger";
        /// <summary>
        /// Kept for the username and password used by login and for the user recorded in every log
        /// entry.
        /// </summary>
        private BelbedorEventArgs aitArgs;
        private ApplicationContext appContext;
        private Authentication authService;
        private string databaseName;
        /// <summary>
        /// Only the first entry of this list is used for login.
        /// </summary>
        private LibraryConfigurationList libraryConfigList;
        private LoggerWrapper logger;
        private Belbedor.API.Services.Topic topicService;

        /// <summary>
        /// ${shortdate} is left for NLog to render, since LoggerWrapper puts this name into a
        /// SimpleLayout; the date in the file name therefore follows the date of each entry.
        /// </summary>
        private string logFileName = "syncheadings_${shortdate}.log";
        /// <summary>
        /// The message formats take {0} as the heading type name, and the skipped and overwritten
        /// ones take {1} as the old heading value; e.g. Print with 'Intro' gives "Non empty Print
        /// heading = 'Intro'".
        /// </summary>
        private string logMessageHeadingMatchesDescription = "{0} heading matches description";
        private string logMessageOverwrittenHeadingValue = "{0} Heading overwritten from '{1}'";
        private string logMessageObjectNotUpdated = "Object not updated";
        private string logMessageSkippedNonEmptyHeading = "Non empty {0} heading = '{1}'";
        private string logMessageTopicIsTemplate = "Topic is a template";
        private string nlogConfigFileName = "NLog.config";
        #endregion
        #region Constructors

        public SyncHeadings(BelbedorEventArgs aitEventArgs, bool login)
        {
            // Created before the try so failures in the setup below can be logged; it uses the
            // field defaults, and a later LogFileName or NlogConfigFileName assignment replaces
            // it.
            logger = new LoggerWrapper(loggerName, this.nlogConfigFileName, this.logFileName);

            // Any failure while reading configuration or obtaining services is logged as fatal and
            // rethrown, leaving no usable instance.
            try
            {
                aitArgs = aitEventArgs;
                libraryConfigList = PluginUtility.GetLibraryConfigurationList(aitArgs);
                databaseName = PluginUtility.GetDatabaseName(aitArgs);

                appContext = new ApplicationContext(libraryConfigList);
                authService = appContext.GetServiceInstance<Authentication>();
                topicService = appContext.GetServiceInstance<Belbedor.API.Services.Topic>();
                logger.WriteInfo(LogEventType.OperationSuccess);
            }
            catch (Exception ex)
            {
                logger.WriteFatalException(LogEventType.OperationFailed,ex);
                throw;
            }

            // Login runs outside the try, after the services exist, because LoginToLibrary does
            // its own logging and rethrowing; with login false, Synchronize logs in on first use.
            if (login)
            {
                this.LoginToLibrary();
            }
        }
        #endregion
        #region Properties
        public BelbedorEventArgs AitArgs
        {
            get { return aitArgs; }
        }
        /// <summary>
        /// logFileName
        /// </summary>
        public string LogFileName
        {
            get { return logFileName; }
            // Each setter builds a new LoggerWrapper, which reloads the NLog config file and
            // replaces NLog's global configuration, so a new file name only takes effect through
            // this rebuild.
            set { logFileName = value; logger = new LoggerWrapper(loggerName, this.nlogConfigFileName, this.logFileName); }
        }
        /// <summary>
        /// LogMessageHeadingMatchesDescription
        /// </summary>
        public string LogMessageHeadingMatchesDescription
        {
            get { return logMessageHeadingMatchesDescription; }
            set { logMessageHeadingMatchesDescription = value; }
        }
        /// <summary>
        /// LogMessageOverwrittenHeadingValue
        /// </summary>
        public string LogMessageOverwrittenHeadingValue
        {
            get { return logMessageOverwrittenHeadingValue; }
            set { logMessageOverwrittenHeadingValue = value; }
        }
        /// <summary>
        /// LogMessageObjectNotUpdated
        /// </summary>
        public string LogMessageObjectNotUpdated
        {
            get { return logMessageObjectNotUpdated; }
            set { logMessageObjectNotUpdated = value; }
        }
        /// <summary>
        /// logMessageSkippedNonEmptyHeading
        /// </summary>
        public string LogMessageSkippedNonEmptyHeading
        {
            get { return logMessageSkippedNonEmptyHeading; }
            set { logMessageSkippedNonEmptyHeading = value; }
        }
        /// <summary>
        /// LogMessageTopicIsTemplate
        /// </summary>
        public string LogMessageTopicIsTemplate
        {
            get { return logMessageTopicIsTemplate; }
            set { logMessageTopicIsTemplate = value; }
        }
        /// <summary>
        /// Nlog Configuration File Name
        /// </summary>
        public string NlogConfigFileName
        {
            get { return nlogConfigFileName; }
            // This setter rebuilds the logger in the same way as LogFileName; a null or empty
            // value makes LoggerWrapper fall back to NLog.config.
            set { nlogConfigFileName = value; logger = new LoggerWrapper(loggerName, this.nlogConfigFileName, this.logFileName); }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Logs in with the first library configuration's alias and the event args' credentials,
        /// logs success or the failure result, and returns the result; only exceptions are
        /// rethrown, while a refused login is just returned.
        /// </summary>
        public LoginResult LoginToLibrary()
        {
            try
            {
                LoginResponse loginResponse = authService.Login(libraryConfigList[0].Alias, aitArgs.Username, aitArgs.Password);

                if (loginResponse.Result == LoginResult.Success)
                {
                    logger.WriteLoginSuccess(aitArgs.Username, databaseName);
                }
                else
                {
                    logger.WriteLoginFailed(aitArgs.Username, databaseName,loginResponse.Result.ToString());
                }

                return loginResponse.Result;
            }
            catch (Exception ex)
            {
                logger.WriteFatalException(LogEventType.OperationFailed,ex); 
                throw;
            }
        }

        /// <summary>
        /// Returns true when the topic was loaded and processed without an exception, whether or
        /// not any heading changed, and false when login fails or a step throws. For each flag set
        /// in headingsToCheck, a heading equal to the description is left alone. A non-empty
        /// different heading is skipped, or replaced when overwriteExistingHeadings is true, and an
        /// empty or null heading is filled.
        /// </summary>
        public bool Synchronize(int topicId, HeadingType headingsToCheck, bool overwriteExistingHeadings)
        {
            bool result = false;
            // Checked on every call so an instance constructed with login false logs in on first
            // use; LoginToLibrary can still throw here, outside the try.
            bool isLoggedIn = authService.IsLoggedIn();

            if (isLoggedIn == false)
            {
                LoginResult loginResult = this.LoginToLibrary();
                if (loginResult == LoginResult.Success)
                    isLoggedIn = true;
            }

            if (isLoggedIn == true)
            {
                // Initialised before the try so the catch can read topic.Description even when Get
                // throws, in which case it is this empty instance.
                Belbedor.API.Dto.Topic topic = new Belbedor.API.Dto.Topic();

                try
                {
                    bool objectUpdated = false;
                    topic = topicService.Get(topicId);
                    // Accumulates the flags of the headings actually changed; e.g. Print and Web
                    // changed gives Print|Web, which ToString writes as "Print, Web" in the update
                    // log.
                    HeadingType updatedHeadings = HeadingType.None;

                    if ((headingsToCheck & HeadingType.Print) == HeadingType.Print)
                    {
                        // The equality test comes first, so a null heading with a null description
                        // counts as matching; a null heading with an empty description falls to
                        // the last branch and is set to the empty string.
                        if (topic.PrintHeading == topic.Description)
                        {
                            logger.WriteInfo(LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description, 
                                string.Format(this.logMessageHeadingMatchesDescription, HeadingType.Print));
                        }
                        else if (string.IsNullOrEmpty(topic.PrintHeading) == false)
                        {
                            //skip update for non empty heading
                            if (overwriteExistingHeadings == false)
                            {
                                // Skipped headings are logged at Warn and leave objectUpdated
                                // unchanged.
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageSkippedNonEmptyHeading, HeadingType.Print, topic.PrintHeading));
                            }
                            else//overwrite current heading
                            {
                                // The old value is logged before it is replaced, so the log keeps
                                // what was overwritten.
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageOverwrittenHeadingValue, HeadingType.Print, topic.PrintHeading));
                                topic.PrintHeading = topic.Description;
                                updatedHeadings |= HeadingType.Print;
                                objectUpdated = true;
                            }
                        }
                        else
                        {
                            topic.PrintHeading = topic.Description;
                            updatedHeadings |= HeadingType.Print;
                            objectUpdated = true;
                        }
                    }

                    // Help and Web follow the same three-way decision as Print.
                    if ((headingsToCheck & HeadingType.Help) == HeadingType.Help)
                    {
                        if (topic.HelpHeading == topic.Description)
                        {
                            logger.WriteInfo(LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                string.Format(this.logMessageHeadingMatchesDescription, HeadingType.Help));
                        }
                        else if (string.IsNullOrEmpty(topic.HelpHeading) == false)
                        {
                            //skip update for non empty heading
                            if (overwriteExistingHeadings == false)
                            {
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageSkippedNonEmptyHeading, HeadingType.Help, topic.HelpHeading));
                            }
                            else//overwrite current heading
                            {
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageOverwrittenHeadingValue, HeadingType.Help, topic.HelpHeading));
                                topic.HelpHeading = topic.Description;
                                updatedHeadings |= HeadingType.Help;
                                objectUpdated = true;}
                        }
                        else
                        {
                            topic.HelpHeading = topic.Description;
                            updatedHeadings |= HeadingType.Help;
                            objectUpdated = true;
                        }
                    }

                    if ((headingsToCheck & HeadingType.Web) == HeadingType.Web)
                    {
                        if (topic.WebHeading == topic.Description)
                        {
                            logger.WriteInfo(LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                string.Format(this.logMessageHeadingMatchesDescription, HeadingType.Web));
                        }
                        else if (string.IsNullOrEmpty(topic.WebHeading) == false)
                        {
                            //skip update for non empty heading
                            if (overwriteExistingHeadings == false)
                            {
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageSkippedNonEmptyHeading, HeadingType.Web, topic.WebHeading));
                            }
                            else//overwrite current heading
                            {
                                logger.WriteLog(LogLevel.Warn, LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                                    string.Format(this.logMessageOverwrittenHeadingValue, HeadingType.Web, topic.WebHeading));
                                topic.WebHeading = topic.Description;
                                updatedHeadings |= HeadingType.Web;
                                objectUpdated = true;
                            }
                        }
                        else
                        {
                            topic.WebHeading = topic.Description;
                            updatedHeadings |= HeadingType.Web;
                            objectUpdated = true;
                        }
                    }

                    // Trace: with headingsToCheck Print|Help, an empty print heading, a help
                    // heading 'Intro' that differs from the description, and no overwrite, print
                    // is set and help is skipped. updatedHeadings is then Print, and the topic is
                    // saved unless it is a template.
                    if (objectUpdated)
                    {
                        // Template topics are never saved: the in-memory changes are dropped and
                        // the cancellation is logged at Warn, yet the method still returns true.
                        if (topic.IsTemplate == false)
                        {
                            topicService.Update(topic);
                            logger.WriteInfo(LogEventType.ObjectUpdate, aitArgs.Username, topic.ObjectId, topic.Description, updatedHeadings.ToString());
                        }
                        else
                        {
                            logger.WriteLog(LogLevel.Warn, LogEventType.OperationCancelled, aitArgs.Username, topic.ObjectId, topic.Description, 
                                this.logMessageTopicIsTemplate);
                        }

                    }
                    else
                    {
                        logger.WriteInfo(LogEventType.Information, aitArgs.Username, topic.ObjectId, topic.Description,
                            this.logMessageObjectNotUpdated);
                    }

                    // Set only after all steps, so any exception before this leaves result false.
                    result = true;
                }
                catch (Exception exp)
                {
                    // Uses topicId rather than topic.ObjectId, since the topic may not have
                    // loaded.
                    logger.WriteLog(LogLevel.Error, LogEventType.OperationFailed, aitArgs.Username, topicId, topic.Description, exp.Message);
                }
            }
            else
            {
                // Reached when login was refused; no object id is logged.
                logger.WriteLog(LogLevel.Error, LogEventType.OperationFailed, aitArgs.Username, null, string.Empty);
            }

            return result;
        }
        #endregion
    }
}
