/*
 * WCF service contract for folder syndication: request-reply reads of folder wrappers and license
 * state, plus one-way calls that change folders.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalraNo.Feedsource.Model.Entities;

namespace JalraNo.Feedsource.Model
{
    [ServiceContract]
    public interface ISyndicationServiceProvider
    {
        [OperationContract]
        List<SyndicatedFolderWrapper> GetFolders(bool populateFolderItems);

        [OperationContract]
        SyndicatedFolderWrapper GetFolder(Guid id);

        /// <summary>
        /// One-way means no reply message reaches the caller, so a failed update cannot be seen
        /// from the call itself.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpdateFolder(SyndicatedFolderWrapper folder);

        [OperationContract(IsOneWay = true)]
        void RemoveFolder(Guid id);

        [OperationContract]
        bool IsLicenseValid();

        [OperationContract]
        DateTime GetLicenseExpiry();
    }
}
