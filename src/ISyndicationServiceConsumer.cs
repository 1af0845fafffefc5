/*
 * Client-side contract for reading one or all folder wrappers and license state, without the
 * provider's update and remove operations; disposable.
 */
using System;
using System.Collections.Generic;
using JalraNo.Feedsource.Model.Entities;

namespace JalraNo.Feedsource.Model
{
    public interface ISyndicationServiceConsumer : IDisposable
    {
        SyndicatedFolderWrapper GetFolder(Guid id);

        List<SyndicatedFolderWrapper> GetFolders(bool populateFolderItems);

        bool IsLicenseValid();

        DateTime GetLicenseExpiry();
    }
}
