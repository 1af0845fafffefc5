using log4net;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalraNo.Feedsource.Model.Entities;
using System.Reflection;

namespace JalraNo.Feedsource.Model
{
    public class SyndicationServiceConsumer : Proxy<ISyndicationServiceProvider>, ISyndicationServiceConsumer
    {
        private static readonly log4net.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Constructor

        public SyndicationServiceConsumer()
            : base(ProxyUri.FeedsourceUri)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Instantiating");
            }
            ConnectProxy();
        }

        #endregion

        #region ISyndicationServiceConsumer Members

        public SyndicatedFolderWrapper GetFolder(Guid id)
        {
            try
            {
                return Provider.GetFolder(id);
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            return null;
        }

        #endregion

        #region ISyndicationServiceProvider Members

        public List<SyndicatedFolderWrapper> GetFolders(bool populateFolderItems)
        {
            try
            {
                return Provider.GetFolders(populateFolderItems);
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            return null;
        }

        public bool IsLicenseValid()
        {
            try
            {
                return Provider.IsLicenseValid();
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            return false;
        }

        public DateTime GetLicenseExpiry()
        {
            try
            {
                return Provider.GetLicenseExpiry();
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
            }

            return DateTime.MinValue;
        }

        public void UpdateFolder(SyndicatedFolderWrapper folder)
        {
            try
            {
                Provider.UpdateFolder(folder);
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
                throw;
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
                throw;
            }
        }

        public void RemoveFolder(Guid id)
        {
            try
            {
                Provider.RemoveFolder(id);
            }

            catch (CommunicationException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
                throw;
            }

            catch (TimeoutException e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }
                throw;
            }
        }

        #endregion
    }
}
