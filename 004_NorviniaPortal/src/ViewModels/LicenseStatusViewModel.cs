/*
 * Turns license fields from the Redux store into display text and flags for the license view. Each
 * subscription runs only when its own slice of state changes. It then calls an update method that
 * sets a bindable property, which raises the change notification. Text comes from localized
 * resources. Enum values with no case of their own fall back to the not-registered text or an
 * empty string.
 */
using System;
using System.Reactive.Linq;
using Prism.Mvvm;
using Redux;
using NorviniaPortal.Models.States;
using NorviniaPortal.Properties;

namespace NorviniaPortal.ViewModels
{
    public class LicenseStatusViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private string _licenseType = string.Empty;
        private string _expiryDate = string.Empty;
        private string _licenseStatus = string.Empty;
        private bool _isTrialLicense;
        private bool _isLicenseInstalled;

        public LicenseStatusViewModel(IStore<State> store)
        {
            _store = store;

            _store
                .DistinctUntilChanged(state => state.FeatureType)
                .Subscribe(state => { UpdateLicenseType(state.FeatureType); });

            // The anonymous key compares its members by value, so a change to the model type or to
            // either date rebuilds the text.
            _store
                .DistinctUntilChanged(state => new { state.LicenseModelType, state.LicenseStartDate, state.LicenseEndDate })
                .Subscribe(state => { UpdateExpiryDate(state.LicenseModelType, state.LicenseStartDate, state.LicenseEndDate); });

            _store
                .DistinctUntilChanged(state => state.LicenseStatusType)
                .Subscribe(state => { UpdateLicenseStatus(state.LicenseStatusType); });

            _store
                .DistinctUntilChanged(state => state.LicenseModelType)
                .Subscribe(state => { UpdateIsTrialLicense(state.LicenseModelType); });

            // This watches the same status value as the subscription above, but on its own, and
            // drives a different property.
            _store
                .DistinctUntilChanged(state => state.LicenseStatusType)
                .Subscribe(state => { UpdateIsLicenseInstalled(state.LicenseStatusType); });
        }

        public string LicenseType
        {
            get { return _licenseType; }
            set { SetProperty(ref _licenseType, value); }
        }

        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { SetProperty(ref _expiryDate, value); }
        }

        public string LicenseStatus
        {
            get { return _licenseStatus; }
            set { SetProperty(ref _licenseStatus, value); }
        }

        public bool IsTrialLicense
        {
            get { return _isTrialLicense; }
            set { SetProperty(ref _isTrialLicense, value); }
        }

        public bool IsLicenseInstalled
        {
            get { return _isLicenseInstalled; }
            set { SetProperty(ref _isLicenseInstalled, value); }
        }

        /// <summary>
        /// NotRegistered and any unlisted value share the default branch, so an unknown feature
        /// type shows as not registered.
        /// </summary>
        private void UpdateLicenseType(FeatureType featureType)
        {
            switch (featureType)
            {
                case FeatureType.Lite:
                    LicenseType = Resources.lite;
                    break;
                case FeatureType.Full:
                    LicenseType = Resources.full;
                    break;
                case FeatureType.NotRegistered:
                default:
                    LicenseType = Resources.notRegistered;
                    break;
            }
        }

        private void UpdateExpiryDate(LicenseModelType modelType, System.DateTime? startDate, System.DateTime? endDate)
        {
            // Permanent shows the no-expiry text. Every other model gives "start - end" in
            // yyyy/MM/dd form, where "/" is the current culture's date separator. A null date
            // leaves its side empty, so a missing start gives text that begins with " - ".
            ExpiryDate = modelType switch
            {
                LicenseModelType.Permanent => Resources.noExpiry,
                _ => (startDate?.Date.ToString("yyyy/MM/dd") ?? string.Empty) + " - " + (endDate?.ToString("yyyy/MM/dd") ?? string.Empty),
            };
        }

        private void UpdateLicenseStatus(LicenseStatusType statusType)
        {
            // Only these three states get text; NotRegistered and any other value show an empty
            // string.
            LicenseStatus = statusType switch
            {
                LicenseStatusType.Valid => Resources.valid,
                LicenseStatusType.ExpiringSoon => Resources.expiringSoon,
                LicenseStatusType.Invalid => Resources.invalid,
                _ => string.Empty,
            };
        }

        private void UpdateIsTrialLicense(LicenseModelType modelType)
        {
            // Only Trial sets the flag; every other model clears it.
            IsTrialLicense = modelType == LicenseModelType.Trial;
        }

        private void UpdateIsLicenseInstalled(LicenseStatusType statusType)
        {
            // Every status except NotRegistered counts as installed, including Invalid.
            IsLicenseInstalled = statusType != LicenseStatusType.NotRegistered;
        }
    }
}
