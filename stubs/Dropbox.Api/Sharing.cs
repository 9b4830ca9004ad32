// Stand-in for Dropbox.Api, which no registry serves: the sharing routes, on the shares that
// LocalDropbox keeps beside the local folder. Sharing a folder records it with the signed-in account
// as owner; members added by e-mail are kept as invitees with their access level. Every call
// completes at once, so no call returns an async job id and the job-status routes know of none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api.Sharing
{
    public sealed class SharingUserRoutes
    {
        private readonly DropboxClient _client;

        internal SharingUserRoutes(DropboxClient client)
        {
            _client = client;
        }

        public Task<ShareFolderLaunch> ShareFolderAsync(string path, AclUpdatePolicy aclUpdatePolicy = null)
        {
            var email = _client.Email;
            if (!Directory.Exists(LocalDropbox.ToLocal(path)) || LocalDropbox.Normalize(path).Length == 0)
            {
                throw new ApiException<ShareFolderError>(new ShareFolderError.BadPath(), "bad_path/not_a_folder/");
            }
            var share = LocalDropbox.Update(shares =>
            {
                if (LocalDropbox.ShareAbove(shares, path) != null || shares.Any(s => s.Path.StartsWith(LocalDropbox.Normalize(path) + "/", StringComparison.Ordinal)))
                {
                    throw new ApiException<ShareFolderError>(new ShareFolderError.BadPath(), "bad_path/is_in_or_contains_shared_folder/");
                }
                var existing = LocalDropbox.ShareAt(shares, path);
                if (existing != null)
                {
                    return existing;
                }
                var created = new LocalDropbox.Share
                {
                    Id = LocalDropbox.IdOf(string.Empty, LocalDropbox.Normalize(path) + "|" + Guid.NewGuid()).Substring(0, 12),
                    Path = LocalDropbox.Normalize(path),
                    Owner = email
                };
                shares.Add(created);
                return created;
            });
            return Task.FromResult<ShareFolderLaunch>(new ShareFolderLaunch.Complete(ToMetadata(share, email, null)));
        }

        public Task<ShareFolderJobStatus> CheckShareJobStatusAsync(string asyncJobId)
        {
            _ = _client.Email;
            throw new ApiException<PollError>(new PollError.InvalidAsyncJobId(), "invalid_async_job_id/");
        }

        public Task<RemoveMemberJobStatus> CheckRemoveMemberJobStatusAsync(string asyncJobId)
        {
            _ = _client.Email;
            throw new ApiException<PollError>(new PollError.InvalidAsyncJobId(), "invalid_async_job_id/");
        }

        public Task<ListFoldersResult> ListFoldersAsync(uint limit = 1000, IEnumerable<FolderAction> actions = null)
        {
            return Task.FromResult(Page(0, limit));
        }

        public Task<ListFoldersResult> ListFoldersContinueAsync(string cursor)
        {
            var parts = (cursor ?? string.Empty).Split(':');
            if (parts.Length != 2 || !int.TryParse(parts[0], out var start) || !uint.TryParse(parts[1], out var limit))
            {
                throw new ApiException<ListFoldersContinueError>(new ListFoldersContinueError.InvalidCursor(), "invalid_cursor/");
            }
            return Task.FromResult(Page(start, limit));
        }

        private ListFoldersResult Page(int start, uint limit)
        {
            var email = _client.Email;
            var visible = LocalDropbox.LoadShares().Where(s => s.LevelOf(email) != null).ToList();
            var page = visible.Skip(start).Take((int)Math.Max(1, limit)).Select(s => ToMetadata(s, email, null)).ToList();
            var next = start + page.Count;
            return new ListFoldersResult(page, next < visible.Count ? next + ":" + limit : null);
        }

        public Task<SharedFolderMetadata> GetFolderMetadataAsync(string sharedFolderId, IEnumerable<FolderAction> actions = null)
        {
            var email = _client.Email;
            var share = Find(sharedFolderId, email);
            return Task.FromResult(ToMetadata(share, email, actions));
        }

        public Task AddFolderMemberAsync(string sharedFolderId, IEnumerable<AddMember> members, bool quiet = false, string customMessage = null)
        {
            var email = _client.Email;
            LocalDropbox.Update(shares =>
            {
                var share = Find(shares, sharedFolderId, email);
                if (share.LevelOf(email) == "viewer")
                {
                    throw new ApiException<AddFolderMemberError>(new AddFolderMemberError.NoPermission(), "no_permission/");
                }
                foreach (var member in members)
                {
                    var address = member.Member.AsEmail?.Value ?? throw new ApiException<AddFolderMemberError>(new AddFolderMemberError.BadMember(), "bad_member/");
                    if (share.LevelOf(address) != null)
                    {
                        throw new ApiException<AddFolderMemberError>(new AddFolderMemberError.BadMember(), "bad_member/already_member/");
                    }
                    share.Members.Add(new KeyValuePair<string, string>(address, member.AccessLevel.Tag));
                }
                return share;
            });
            return Task.CompletedTask;
        }

        public Task<MemberAccessLevelResult> UpdateFolderMemberAsync(string sharedFolderId, MemberSelector member, AccessLevel accessLevel)
        {
            var email = _client.Email;
            LocalDropbox.Update(shares =>
            {
                var share = Find(shares, sharedFolderId, email);
                var index = IndexOfMember(share, member, email);
                if (share.LevelOf(email) != "owner" || accessLevel.IsOwner)
                {
                    throw new ApiException<UpdateFolderMemberError>(new UpdateFolderMemberError.NoPermission(), "no_permission/");
                }
                share.Members[index] = new KeyValuePair<string, string>(share.Members[index].Key, accessLevel.Tag);
                return share;
            });
            return Task.FromResult(new MemberAccessLevelResult(accessLevel));
        }

        public Task<LaunchResultBase> RemoveFolderMemberAsync(string sharedFolderId, MemberSelector member, bool leaveACopy)
        {
            var email = _client.Email;
            LocalDropbox.Update(shares =>
            {
                var share = Find(shares, sharedFolderId, email);
                var index = IndexOfMember(share, member, email);
                if (share.LevelOf(email) != "owner")
                {
                    throw new ApiException<RemoveFolderMemberError>(new RemoveFolderMemberError.NoPermission(), "no_permission/");
                }
                share.Members.RemoveAt(index);
                return share;
            });
            return Task.FromResult<LaunchResultBase>(new LaunchResultBase.Complete());
        }

        public Task<SharedFolderMembers> ListFolderMembersAsync(string sharedFolderId, IEnumerable<MemberAction> actions = null, uint limit = 1000)
        {
            var email = _client.Email;
            var share = Find(sharedFolderId, email);
            var asked = (actions ?? Enumerable.Empty<MemberAction>()).ToList();
            var callerIsOwner = share.LevelOf(email) == "owner";
            var owner = Users.UsersUserRoutes.AccountFor(share.Owner);
            var users = new List<UserMembershipInfo>
            {
                new UserMembershipInfo(AccessLevel.Owner.Instance, new UserInfo(owner.AccountId, owner.Email, owner.Name.DisplayName),
                    asked.Select(a => new MemberPermission(a, false)).ToList(), false)
            };
            var invitees = share.Members
                .Select(m => new InviteeMembershipInfo(AccessLevel.FromTag(m.Value), new InviteeInfo.Email(m.Key),
                    asked.Select(a => new MemberPermission(a, callerIsOwner)).ToList(), false))
                .ToList();
            return Task.FromResult(new SharedFolderMembers(users, new List<GroupMembershipInfo>(), invitees));
        }

        private static LocalDropbox.Share Find(string sharedFolderId, string email)
        {
            return Find(LocalDropbox.LoadShares(), sharedFolderId, email);
        }

        private static LocalDropbox.Share Find(IEnumerable<LocalDropbox.Share> shares, string sharedFolderId, string email)
        {
            var share = shares.FirstOrDefault(s => s.Id == sharedFolderId);
            if (share == null || share.LevelOf(email) == null)
            {
                throw new ApiException<SharedFolderAccessError>(new SharedFolderAccessError.InvalidId(), "access_error/invalid_id/");
            }
            return share;
        }

        private static int IndexOfMember(LocalDropbox.Share share, MemberSelector member, string email)
        {
            var address = member.AsEmail?.Value;
            var index = share.Members.FindIndex(m => string.Equals(m.Key, address, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new ApiException<SharedFolderMemberError>(new SharedFolderMemberError.InvalidDropboxId(), "member_error/not_a_member/");
            }
            return index;
        }

        private static SharedFolderMetadata ToMetadata(LocalDropbox.Share share, string email, IEnumerable<FolderAction> actions)
        {
            var level = AccessLevel.FromTag(share.LevelOf(email));
            var permissions = (actions ?? Enumerable.Empty<FolderAction>())
                .Select(a => new FolderPermission(a, !level.IsViewer))
                .ToList();
            var owner = Users.UsersUserRoutes.AccountFor(share.Owner);
            var ownerTeam = owner.Team != null ? new Users.Team(owner.Team.Id, owner.Team.Name) : null;
            var name = share.Path.Substring(share.Path.LastIndexOf('/') + 1);
            return new SharedFolderMetadata(level, false, false, name, share.Id, share.Path, ownerTeam, permissions);
        }
    }

    /// <summary>An access level: owner, editor or viewer.</summary>
    public abstract class AccessLevel
    {
        internal abstract string Tag { get; }

        public bool IsOwner => this is Owner;

        public bool IsEditor => this is Editor;

        public bool IsViewer => this is Viewer;

        internal static AccessLevel FromTag(string tag)
        {
            switch (tag)
            {
                case "owner": return Owner.Instance;
                case "editor": return Editor.Instance;
                case "viewer": return Viewer.Instance;
                default: throw new ArgumentException("Unknown access level: " + tag);
            }
        }

        public sealed class Owner : AccessLevel
        {
            public static readonly Owner Instance = new Owner();
            internal override string Tag => "owner";
        }

        public sealed class Editor : AccessLevel
        {
            public static readonly Editor Instance = new Editor();
            internal override string Tag => "editor";
        }

        public sealed class Viewer : AccessLevel
        {
            public static readonly Viewer Instance = new Viewer();
            internal override string Tag => "viewer";
        }
    }

    public abstract class AclUpdatePolicy
    {
        public sealed class Owner : AclUpdatePolicy
        {
            public static readonly Owner Instance = new Owner();
        }

        public sealed class Editors : AclUpdatePolicy
        {
            public static readonly Editors Instance = new Editors();
        }
    }

    public abstract class MemberSelector
    {
        public Email AsEmail => this as Email;

        public sealed class Email : MemberSelector
        {
            public Email(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }
    }

    public sealed class AddMember
    {
        public AddMember(MemberSelector member, AccessLevel accessLevel = null)
        {
            Member = member;
            AccessLevel = accessLevel ?? AccessLevel.Viewer.Instance;
        }

        public MemberSelector Member { get; }

        public AccessLevel AccessLevel { get; }
    }

    public sealed class MemberAccessLevelResult
    {
        public MemberAccessLevelResult(AccessLevel accessLevel)
        {
            AccessLevel = accessLevel;
        }

        public AccessLevel AccessLevel { get; }
    }

    public abstract class FolderAction
    {
        public bool IsInviteEditor => this is InviteEditor;

        public bool IsInviteViewer => this is InviteViewer;

        public sealed class InviteEditor : FolderAction
        {
            public static readonly InviteEditor Instance = new InviteEditor();
        }

        public sealed class InviteViewer : FolderAction
        {
            public static readonly InviteViewer Instance = new InviteViewer();
        }
    }

    public sealed class FolderPermission
    {
        public FolderPermission(FolderAction action, bool allow)
        {
            Action = action;
            Allow = allow;
        }

        public FolderAction Action { get; }

        public bool Allow { get; }
    }

    public abstract class MemberAction
    {
        public bool IsMakeEditor => this is MakeEditor;

        public bool IsMakeViewer => this is MakeViewer;

        public bool IsRemove => this is Remove;

        public sealed class MakeEditor : MemberAction
        {
            public static readonly MakeEditor Instance = new MakeEditor();
        }

        public sealed class MakeViewer : MemberAction
        {
            public static readonly MakeViewer Instance = new MakeViewer();
        }

        public sealed class Remove : MemberAction
        {
            public static readonly Remove Instance = new Remove();
        }
    }

    public sealed class MemberPermission
    {
        public MemberPermission(MemberAction action, bool allow)
        {
            Action = action;
            Allow = allow;
        }

        public MemberAction Action { get; }

        public bool Allow { get; }
    }

    public sealed class SharedFolderMetadata
    {
        public SharedFolderMetadata(AccessLevel accessType, bool isInsideTeamFolder, bool isTeamFolder, string name,
            string sharedFolderId, string pathLower, Users.Team ownerTeam, IList<FolderPermission> permissions)
        {
            AccessType = accessType;
            IsInsideTeamFolder = isInsideTeamFolder;
            IsTeamFolder = isTeamFolder;
            Name = name;
            SharedFolderId = sharedFolderId;
            PathLower = pathLower;
            OwnerTeam = ownerTeam;
            Permissions = permissions;
        }

        public AccessLevel AccessType { get; }

        public bool IsInsideTeamFolder { get; }

        public bool IsTeamFolder { get; }

        public string Name { get; }

        public string SharedFolderId { get; }

        public string PathLower { get; }

        public Users.Team OwnerTeam { get; }

        public IList<FolderPermission> Permissions { get; }
    }

    public sealed class ListFoldersResult
    {
        public ListFoldersResult(IList<SharedFolderMetadata> entries, string cursor)
        {
            Entries = entries;
            Cursor = cursor;
        }

        public IList<SharedFolderMetadata> Entries { get; }

        /// <summary>Null when there is nothing more to list.</summary>
        public string Cursor { get; }
    }

    public abstract class ShareFolderLaunch
    {
        public bool IsComplete => this is Complete;

        public Complete AsComplete => this as Complete;

        public bool IsAsyncJobId => this is AsyncJobId;

        public AsyncJobId AsAsyncJobId => this as AsyncJobId;

        public sealed class Complete : ShareFolderLaunch
        {
            public Complete(SharedFolderMetadata value)
            {
                Value = value;
            }

            public SharedFolderMetadata Value { get; }
        }

        public sealed class AsyncJobId : ShareFolderLaunch
        {
            public AsyncJobId(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }
    }

    public abstract class ShareFolderJobStatus
    {
        public bool IsComplete => this is Complete;

        public Complete AsComplete => this as Complete;

        public bool IsFailed => this is Failed;

        public Failed AsFailed => this as Failed;

        public sealed class Complete : ShareFolderJobStatus
        {
            public Complete(SharedFolderMetadata value)
            {
                Value = value;
            }

            public SharedFolderMetadata Value { get; }
        }

        public sealed class Failed : ShareFolderJobStatus
        {
            public Failed(ShareFolderError value)
            {
                Value = value;
            }

            public ShareFolderError Value { get; }
        }
    }

    public abstract class LaunchResultBase
    {
        public bool IsAsyncJobId => this is AsyncJobId;

        public AsyncJobId AsAsyncJobId => this as AsyncJobId;

        public sealed class AsyncJobId : LaunchResultBase
        {
            public AsyncJobId(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }

        public sealed class Complete : LaunchResultBase
        {
        }
    }

    public abstract class RemoveMemberJobStatus
    {
        public bool IsComplete => this is Complete;

        public bool IsFailed => this is Failed;

        public sealed class Complete : RemoveMemberJobStatus
        {
        }

        public sealed class Failed : RemoveMemberJobStatus
        {
        }
    }

    public sealed class SharedFolderMembers
    {
        public SharedFolderMembers(IList<UserMembershipInfo> users, IList<GroupMembershipInfo> groups, IList<InviteeMembershipInfo> invitees)
        {
            Users = users;
            Groups = groups;
            Invitees = invitees;
        }

        public IList<UserMembershipInfo> Users { get; }

        public IList<GroupMembershipInfo> Groups { get; }

        public IList<InviteeMembershipInfo> Invitees { get; }
    }

    public abstract class MembershipInfo
    {
        protected MembershipInfo(AccessLevel accessType, IList<MemberPermission> permissions, bool isInherited)
        {
            AccessType = accessType;
            Permissions = permissions;
            IsInherited = isInherited;
        }

        public AccessLevel AccessType { get; }

        public IList<MemberPermission> Permissions { get; }

        public bool IsInherited { get; }
    }

    public sealed class UserMembershipInfo : MembershipInfo
    {
        public UserMembershipInfo(AccessLevel accessType, UserInfo user, IList<MemberPermission> permissions, bool isInherited)
            : base(accessType, permissions, isInherited)
        {
            User = user;
        }

        public UserInfo User { get; }
    }

    public sealed class InviteeMembershipInfo : MembershipInfo
    {
        public InviteeMembershipInfo(AccessLevel accessType, InviteeInfo invitee, IList<MemberPermission> permissions, bool isInherited)
            : base(accessType, permissions, isInherited)
        {
            Invitee = invitee;
        }

        public InviteeInfo Invitee { get; }
    }

    public sealed class GroupMembershipInfo : MembershipInfo
    {
        public GroupMembershipInfo(AccessLevel accessType, GroupInfo group, IList<MemberPermission> permissions, bool isInherited)
            : base(accessType, permissions, isInherited)
        {
            Group = group;
        }

        public GroupInfo Group { get; }
    }

    public sealed class GroupInfo
    {
        public GroupInfo(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }
    }

    public sealed class UserInfo
    {
        public UserInfo(string accountId, string email, string displayName)
        {
            AccountId = accountId;
            Email = email;
            DisplayName = displayName;
        }

        public string AccountId { get; }

        public string Email { get; }

        public string DisplayName { get; }
    }

    public abstract class InviteeInfo
    {
        public bool IsEmail => this is Email;

        public Email AsEmail => this as Email;

        public bool IsOther => this is Other;

        public Other AsOther => this as Other;

        public sealed class Email : InviteeInfo
        {
            public Email(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }

        public sealed class Other : InviteeInfo
        {
            public override string ToString() => "other";
        }
    }

    public abstract class AddFolderMemberError
    {
        public bool IsNoPermission => this is NoPermission;

        public bool IsCantShareOutsideTeam => this is CantShareOutsideTeam;

        public sealed class NoPermission : AddFolderMemberError
        {
        }

        public sealed class CantShareOutsideTeam : AddFolderMemberError
        {
        }

        public sealed class BadMember : AddFolderMemberError
        {
        }
    }

    public abstract class ShareFolderError
    {
        public sealed class BadPath : ShareFolderError
        {
            public override string ToString() => "bad_path";
        }
    }

    public abstract class PollError
    {
        public sealed class InvalidAsyncJobId : PollError
        {
        }
    }

    public abstract class ListFoldersContinueError
    {
        public sealed class InvalidCursor : ListFoldersContinueError
        {
        }
    }

    public abstract class SharedFolderAccessError
    {
        public sealed class InvalidId : SharedFolderAccessError
        {
        }
    }

    public abstract class SharedFolderMemberError
    {
        public sealed class InvalidDropboxId : SharedFolderMemberError
        {
        }
    }

    public abstract class UpdateFolderMemberError
    {
        public sealed class NoPermission : UpdateFolderMemberError
        {
        }
    }

    public abstract class RemoveFolderMemberError
    {
        public sealed class NoPermission : RemoveFolderMemberError
        {
        }
    }
}
