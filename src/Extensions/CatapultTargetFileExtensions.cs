/*
 * Finds a target's last publish time by downloading, for each destination, the log archive the
 * publisher left there, and taking the latest last-write time among the downloaded files. A
 * publisher is set up from each destination file's host, directory, port, credentials and
 * transport settings. A destination is skipped when it cannot be loaded, is of type "central",
 * lacks stored credentials, or its transporter fails to initialize. Download errors are not caught
 * here, so TryGetLastPublishTimeAsync turns any exception into null.
 */
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.PublishingKit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELTATRO.CatapultBatchTargetEditorKit.Extensions
{
    public static class CatapultTargetFileExtensions
    {
        public static async Task<DateTime?> GetLastPublishTimeAsync(this CatapultTargetFile file)
        {
            // Stays null unless some destination yields a non-empty downloaded log, and otherwise
            // holds the latest time seen.
            DateTime? foundAt = null;

            TargetDestinationList destinations = file.GetDestinations();
            if (destinations.Count == 0)
            {
                return null;
            }

            foreach (TargetDestination destination in destinations)
            {
                Url destinationPath = destination.DestinationPath;

                CatapultDestinationFile destinationFile = file.Project.TryLoadDestination(destinationPath);

                // Central destinations are never queried.
                if (destinationFile == null || destinationFile.PublishType == "central")
                {
                    continue;
                }

                Url searchDestinationFile = file.GetSearchDestinationFile(destinationPath);
                Publisher publisher = Publisher.Create(destinationFile.PublishType);
                publisher.Target = file;
                publisher.Host = destinationFile.Host;
                publisher.Directory = destinationFile.Directory;
                publisher.AnonymousLogin = destinationFile.AnonymousLogin;
                publisher.Port = destinationFile.Port;
                publisher.SourceFolder = file.OutputFolder;
                publisher.ProjectFolder = file.Project.SourceUrl.ToFolder();
                publisher.UploadLogFile = destinationFile.UploadLogFile;
                publisher.ConnectionMode = destinationFile.ConnectionMode;
                publisher.Url = destinationFile.Url;

                publisher.SearchDestinationFileName = searchDestinationFile?.NameWithoutExtension;
                // The search destination URL is set only when a search destination file exists and
                // loads.
                publisher.SearchDestinationUrl = searchDestinationFile != null ? file.Project.TryLoadDestination(searchDestinationFile)?.Url : null;

                publisher.InitializeFileTransporter(destinationFile.PublishType, false /* atomic mode */);

                // User and password are looked up in the password safe under the destination's
                // registry by host and credential directory. If either is empty, the destination
                // is skipped rather than tried without credentials.
                if (publisher.UsesStoredCredentials && !publisher.AnonymousLogin)
                {
                    string user = string.Empty;
                    string password = string.Empty;
                    using (Registry destinationRoot = destinationFile.GetDestinationRegistry())
                    {
                        PasswordSafe passwordSafe = new PasswordSafe(Publisher.SafeRegistryFolder, destinationRoot);
                        passwordSafe.Load();
                        passwordSafe.LookupCredential(
                            publisher.Host, publisher.CredentialDirectory, ref user, ref password);
                        publisher.CredentialsRegistryPath = destinationRoot.RootKey.Name; // so errors can get back to the registry
                    }
                    if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                    {
                        continue;
                    }

                    publisher.User = user;
                    publisher.Password = password;
                }

                Dictionary<string, string> settings = destinationFile.GetSettings();
                // Settings are applied before InitializeAsync so the transporter starts with the
                // destination's configuration.
                publisher.FileTransporter.ApplySettings(settings);

                try
                {
                    // RunDownload requires an initialized IFileTransporter
                    await publisher.FileTransporter.InitializeAsync(publisher.User, publisher.Password);
                }
                catch
                {
                    continue;
                }

                // For a log path such as "<temp>\name", the zip is "<temp>\name.zip" and the
                // download goes to "<temp>\name.temp.zip".
                publisher.LogFile = new Url(Url.UserTempPath, publisher.LogFileName);
                publisher.ZipFile = new Url(publisher.LogFile.ToFileSystemPath() + ".zip",
                    UrlParseOptions.Default, UriKind.RelativeOrAbsolute);

                IUrl tempZipFile = new Url(publisher.LogFile.ToFileSystemPath() + ".temp.zip",
                    UrlParseOptions.Default, UriKind.RelativeOrAbsolute);

                // A leftover temp file from an earlier call is deleted so it cannot be read as
                // this destination's download.
                if (tempZipFile.DoesFileExist())
                {
                    FileSystem.Shared.DeleteFile(tempZipFile);
                }

                // An exception here leaves the loop and fails the whole call, unlike the earlier
                // skips.
                await publisher.FileTransporter.DownloadLogFileAsync(tempZipFile);

                // A missing or zero-byte download counts as no log for this destination.
                if (tempZipFile != null && !tempZipFile.IsEmpty && tempZipFile.DoesFileExist() && tempZipFile.GetByteSize() != 0)
                {
                    DateTime modifiedTime = tempZipFile.GetLastWriteTime();
                    // Example: 10:00 from one destination and 11:30 from the next leave 11:30.
                    if (foundAt == null || foundAt.Value < modifiedTime)
                    {
                        foundAt = modifiedTime;
                    }

                    publisher = null;
                    tempZipFile = null;
                }
            }

            return foundAt;
        }

        public static async Task<DateTime?> TryGetLastPublishTimeAsync(this CatapultTargetFile file)
        {
            try
            {
                // Any failure, including a failed download, gives null, the same result as when no
                // log was found.
                return await file.GetLastPublishTimeAsync();
            }
            catch
            {
                return null;
            }
        }
    }
}
