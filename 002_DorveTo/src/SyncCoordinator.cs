/*
 * Mirrors account and document-session state into a stream. The constructor subscribes to the
 * session's error changes and, under a lock, compares each new state and the profile's account ID
 * and email with the last values seen. A change in ID, owner, status or active flag creates a
 * stream session; otherwise a new non-empty email for a known ID renames it. The ISessionService
 * methods update the profile first and then open or close the document session.
 */
using System;
using System.Threading.Tasks;

    internal sealed class SyncCoordinator : ISessionService {
        private readonly IAccountProfile accountProfile;
        private readonly IDocumentSession documentSession;
        private readonly object locker;
        private Guid? currentUser;
        private string email;
        private LogCategory2? owner;
        private bool? isActive;
        private SubscriptionTier? status;

        public SyncCoordinator( IBooStream stream, IAccountProfile accountProfile, IDocumentSession documentSession) {
            this.locker = new object();
            this.accountProfile = accountProfile;
            this.documentSession = documentSession;
            documentSession.ErrorChanges().Subscribe(state => {
                // A null state is logged without throwing, and the last-seen values stay
                // unchanged.
                if (state == null) {
                    ExceptionReporter.LogError(new Exception(StringResolver.ResolveString(-1973054042)), false);
                    return;
                }

                lock (this.locker) {
                    // only act when the incoming values differ from the last ones seen
                    var incomingId = this.accountProfile.GetAccountId();
                    var incomingEmail = this.accountProfile.Email;
                    var incomingOwner = state.GetOwner();
                    var incomingStatus = state.GetStatus();
                    var incomingActive = state.GetIsActive();
                    if (this.currentUser != incomingId 
                        || this.owner != incomingOwner
                        || this.status != incomingStatus
                        || this.isActive != incomingActive) {

                        stream.CreateSession(incomingId, incomingEmail, (int)incomingOwner, (int?)incomingStatus, incomingActive);
                    }
                    else if (incomingId.HasValue && incomingEmail != this.email && !string.IsNullOrEmpty(incomingEmail)) {
                        stream.RenameSession(incomingId.Value, incomingEmail);
                    }

                    // update so we don't refire for the same values
                    this.currentUser = incomingId;
                    this.email = incomingEmail;
                    this.owner = incomingOwner;
                    this.status = incomingStatus;
                    this.isActive = incomingActive;
                }
            });
            
        }

        async Task ISessionService.Open(bool flag, Guid? accountId, HeldValue value) {
            if (accountId.HasValue) {
                await this.accountProfile.SetAccountFlag(accountId.Value, flag);
            }
            this.documentSession.Open(value.GetFileName());
        }

        async Task ISessionService.Close(Guid accountId) {
            // An empty ID is rejected before the profile or the document session is touched.
            if (accountId == Guid.Empty) {
                throw new Exception(StringResolver.ResolveString(-1973054422));
            }
            await this.accountProfile.SelectAccountAsync(accountId);
            this.documentSession.Close();
        }

        void ISessionService.Clear() {
            this.accountProfile.ClearAvatar();
            this.documentSession.Close();
        }
    }
