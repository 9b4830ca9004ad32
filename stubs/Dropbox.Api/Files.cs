// Stand-in for Dropbox.Api, which no registry serves: the file routes, on the local folder of
// LocalDropbox. A folder's sharing info comes from the shares kept there; no file is ever locked,
// since nothing here takes a lock.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api.Files
{
    public sealed class FilesUserRoutes
    {
        private readonly DropboxClient _client;

        internal FilesUserRoutes(DropboxClient client)
        {
            _client = client;
        }

        public Task<Metadata> GetMetadataAsync(string path, bool includeMediaInfo = false, bool includeDeleted = false,
            bool includeHasExplicitSharedMembers = false)
        {
            _ = _client.Email;
            var local = LocalDropbox.ToLocal(path);
            var name = Path.GetFileName(local);
            if (Directory.Exists(local))
            {
                var shares = LocalDropbox.LoadShares();
                var own = LocalDropbox.ShareAt(shares, path);
                var above = LocalDropbox.ShareAbove(shares, path);
                var sharing = own != null || above != null ? new FolderSharingInfo(above?.Id, own?.Id) : null;
                return Task.FromResult<Metadata>(new FolderMetadata(name, LocalDropbox.Normalize(path), LocalDropbox.Display(path), sharing));
            }
            if (File.Exists(local))
            {
                return Task.FromResult<Metadata>(new FileMetadata(name, LocalDropbox.Normalize(path), LocalDropbox.Display(path), new FileInfo(local).Length));
            }
            throw new ApiException<GetMetadataError>(new GetMetadataError.Path(), "path/not_found/");
        }

        public Task<LockFileBatchResult> GetFileLockBatchAsync(IEnumerable<LockFileArg> entries)
        {
            _ = _client.Email;
            var results = new List<LockFileResultEntry>();
            foreach (var entry in entries)
            {
                var local = LocalDropbox.ToLocal(entry.Path);
                if (!File.Exists(local))
                {
                    results.Add(new LockFileResultEntry.Failure());
                    continue;
                }
                var metadata = new FileMetadata(Path.GetFileName(local), LocalDropbox.Normalize(entry.Path), LocalDropbox.Display(entry.Path), new FileInfo(local).Length);
                results.Add(new LockFileResultEntry.Success(new LockFileResult(metadata, null)));
            }
            return Task.FromResult(new LockFileBatchResult(results));
        }
    }

    public abstract class Metadata
    {
        protected Metadata(string name, string pathLower, string pathDisplay)
        {
            Name = name;
            PathLower = pathLower;
            PathDisplay = pathDisplay;
        }

        public string Name { get; }

        public string PathLower { get; }

        public string PathDisplay { get; }

        public bool IsFolder => this is FolderMetadata;

        public FolderMetadata AsFolder => this as FolderMetadata;

        public bool IsFile => this is FileMetadata;

        public FileMetadata AsFile => this as FileMetadata;
    }

    public sealed class FolderMetadata : Metadata
    {
        public FolderMetadata(string name, string pathLower, string pathDisplay, FolderSharingInfo sharingInfo)
            : base(name, pathLower, pathDisplay)
        {
            SharingInfo = sharingInfo;
        }

        public FolderSharingInfo SharingInfo { get; }
    }

    public sealed class FileMetadata : Metadata
    {
        public FileMetadata(string name, string pathLower, string pathDisplay, long size)
            : base(name, pathLower, pathDisplay)
        {
            Size = (ulong)size;
        }

        public ulong Size { get; }
    }

    public sealed class FolderSharingInfo
    {
        public FolderSharingInfo(string parentSharedFolderId, string sharedFolderId)
        {
            ParentSharedFolderId = parentSharedFolderId;
            SharedFolderId = sharedFolderId;
        }

        public string ParentSharedFolderId { get; }

        public string SharedFolderId { get; }
    }

    public abstract class GetMetadataError
    {
        public bool IsPath => this is Path;

        public sealed class Path : GetMetadataError
        {
        }
    }

    public sealed class LockFileArg
    {
        public LockFileArg(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public sealed class LockFileBatchResult
    {
        public LockFileBatchResult(IList<LockFileResultEntry> entries)
        {
            Entries = entries;
        }

        public IList<LockFileResultEntry> Entries { get; }
    }

    public abstract class LockFileResultEntry
    {
        public bool IsSuccess => this is Success;

        public Success AsSuccess => this as Success;

        public sealed class Success : LockFileResultEntry
        {
            public Success(LockFileResult value)
            {
                Value = value;
            }

            public LockFileResult Value { get; }
        }

        public sealed class Failure : LockFileResultEntry
        {
        }
    }

    public sealed class LockFileResult
    {
        public LockFileResult(Metadata metadataValue, FileLock @lock)
        {
            MetadataValue = metadataValue;
            Lock = @lock;
        }

        public Metadata MetadataValue { get; }

        /// <summary>Null when nobody holds a lock on the file.</summary>
        public FileLock Lock { get; }
    }

    public sealed class FileLock
    {
        public FileLock(FileLockContent content)
        {
            Content = content;
        }

        public FileLockContent Content { get; }
    }

    public abstract class FileLockContent
    {
        public bool IsSingleUser => this is SingleUser;

        public SingleUser AsSingleUser => this as SingleUser;

        public sealed class SingleUser : FileLockContent
        {
            public SingleUser(SingleUserLock value)
            {
                Value = value;
            }

            public SingleUserLock Value { get; }
        }
    }

    public sealed class SingleUserLock
    {
        public SingleUserLock(string lockHolderAccountId)
        {
            LockHolderAccountId = lockHolderAccountId;
        }

        public string LockHolderAccountId { get; }
    }
}
