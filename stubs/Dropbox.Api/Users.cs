// Stand-in for Dropbox.Api, which no registry serves: the account routes. The account is made from
// the e-mail that the token carries; it belongs to a team when the setting DROPBOX_STANDIN_TEAM
// names one, and its root is then the team's namespace.
using System;
using System.Threading.Tasks;

namespace Dropbox.Api.Users
{
    public sealed class UsersUserRoutes
    {
        private readonly DropboxClient _client;

        internal UsersUserRoutes(DropboxClient client)
        {
            _client = client;
        }

        public Task<FullAccount> GetCurrentAccountAsync()
        {
            return Task.FromResult(AccountFor(_client.Email));
        }

        internal static FullAccount AccountFor(string email)
        {
            var local = email.Substring(0, email.IndexOf('@'));
            var words = local.Split(new[] { '.', '_', '-' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var given = words.Length > 0 ? words[0] : local;
            var surname = words.Length > 1 ? words[1] : string.Empty;
            var accountId = LocalDropbox.IdOf("dbid:", email);
            var teamName = Environment.GetEnvironmentVariable(LocalDropbox.TeamSetting);
            Team team = null;
            RootInfo root;
            if (!string.IsNullOrEmpty(teamName))
            {
                team = new Team(LocalDropbox.IdOf("dbtid:", teamName), teamName,
                    new TeamSharingPolicies(SharedFolderMemberPolicy.Anyone.Instance));
                root = new RootInfo(true, LocalDropbox.IdOf(string.Empty, "ns:" + teamName), LocalDropbox.IdOf(string.Empty, "ns:" + email));
            }
            else
            {
                root = new RootInfo(false, LocalDropbox.IdOf(string.Empty, "ns:" + email), LocalDropbox.IdOf(string.Empty, "ns:" + email));
            }
            var accountType = team != null
                ? (Dropbox.Api.UsersCommon.AccountType)Dropbox.Api.UsersCommon.AccountType.Business.Instance
                : Dropbox.Api.UsersCommon.AccountType.Basic.Instance;
            return new FullAccount(accountId, new Name(given, surname, (given + " " + surname).Trim()), email, accountType, root, team, false);
        }
    }

    public sealed class Name
    {
        public Name(string givenName, string surname, string displayName)
        {
            GivenName = givenName;
            Surname = surname;
            DisplayName = displayName;
        }

        public string GivenName { get; }

        public string Surname { get; }

        public string DisplayName { get; }
    }

    public sealed class RootInfo
    {
        public RootInfo(bool isTeam, string rootNamespaceId, string homeNamespaceId)
        {
            IsTeam = isTeam;
            RootNamespaceId = rootNamespaceId;
            HomeNamespaceId = homeNamespaceId;
        }

        public bool IsTeam { get; }

        public string RootNamespaceId { get; }

        public string HomeNamespaceId { get; }
    }

    public sealed class TeamSharingPolicies
    {
        public TeamSharingPolicies(SharedFolderMemberPolicy sharedFolderMemberPolicy)
        {
            SharedFolderMemberPolicy = sharedFolderMemberPolicy;
        }

        public SharedFolderMemberPolicy SharedFolderMemberPolicy { get; }
    }

    public class Team
    {
        public Team(string id, string name)
        {
            Id = id;
            Name = name;
        }

        internal Team(string id, string name, TeamSharingPolicies sharingPolicies)
            : this(id, name)
        {
            SharingPolicies = sharingPolicies;
        }

        public string Id { get; }

        public string Name { get; }

        public TeamSharingPolicies SharingPolicies { get; }
    }

    public sealed class FullAccount
    {
        public FullAccount(string accountId, Name name, string email, Dropbox.Api.UsersCommon.AccountType accountType,
            RootInfo rootInfo, Team team, bool isPaired)
        {
            AccountId = accountId;
            Name = name;
            Email = email;
            AccountType = accountType;
            RootInfo = rootInfo;
            Team = team;
            IsPaired = isPaired;
        }

        public string AccountId { get; }

        public Name Name { get; }

        public string Email { get; }

        public Dropbox.Api.UsersCommon.AccountType AccountType { get; }

        public RootInfo RootInfo { get; }

        public Team Team { get; }

        public bool IsPaired { get; }
    }

    public abstract class SharedFolderMemberPolicy
    {
        public bool IsTeam => this is Team;

        public bool IsAnyone => this is Anyone;

        public sealed class Team : SharedFolderMemberPolicy
        {
            public static readonly Team Instance = new Team();
        }

        public sealed class Anyone : SharedFolderMemberPolicy
        {
            public static readonly Anyone Instance = new Anyone();
        }
    }
}

namespace Dropbox.Api.UsersCommon
{
    public abstract class AccountType
    {
        public bool IsBasic => this is Basic;

        public bool IsPro => this is Pro;

        public bool IsBusiness => this is Business;

        public sealed class Basic : AccountType
        {
            public static readonly Basic Instance = new Basic();
        }

        public sealed class Pro : AccountType
        {
            public static readonly Pro Instance = new Pro();
        }

        public sealed class Business : AccountType
        {
            public static readonly Business Instance = new Business();
        }
    }
}
