// A stand-in for the licence server, which is not part of these sources: it always refuses.
// No key, request, response file or trial is ever accepted, and it reports no feature.
namespace Views
{
    sealed class LicenseClient
    {
        /// <summary>
        /// What the server reports for the licence. It is nested here because Views.LicenseStatus
        /// is the entitlement view model.
        /// </summary>
        public enum LicenseStatus
        {
            Licensed,
            ExistingUser,
            NewUser,
            TrialExpired,
            TrialOverLocalMax
        }

        public LicenseClient(string product, string licenseFile)
        {
        }

        public bool liu()
        {
            return false;
        }

        public bool lik(string key, LicenseEdition edition)
        {
            return false;
        }

        public void lil(bool online)
        {
        }

        public void lih(string key)
        {
        }

        public void lij(string key)
        {
        }

        public void lim(string key, bool online)
        {
        }

        public void lii(string key, string file)
        {
        }

        public void lja(string key, LicenseEdition edition)
        {
        }

        public LicenseStatus lis(uint trialDays = 0u, uint graceDays = 0u, bool online = false, bool silent = false)
        {
            return LicenseStatus.TrialExpired;
        }

        public bool liq()
        {
            return false;
        }

        public string lip()
        {
            return string.Empty;
        }

        public string lio(string feature)
        {
            return string.Empty;
        }

        /// <summary>
        /// No trial is granted, so the trial days are never read.
        /// </summary>
        public void lix(LicenseEdition edition, string key)
        {
            throw new StringKeyedDefault();
        }

        public uint liw(LicenseEdition edition)
        {
            return 0u;
        }
    }
}
