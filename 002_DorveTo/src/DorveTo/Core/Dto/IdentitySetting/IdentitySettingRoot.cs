/*
 * Gives one identity's settings name-based lookup and update, with names matched regardless of
 * case. The constructor indexes the root DTO's Settings list into a dictionary that shares the
 * same IdentitySettingDto objects. Updating an existing setting therefore changes the DTO in
 * place, while adding a new one writes it to both stores. A null value is stored as an empty
 * string. ToIdentitySettingRootDto returns a separate copy of the whole set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorveTo.Core.Dto.IdentitySetting
{
	/// <inheritdoc cref="IIdentitySettingRoot" />
	internal class IdentitySettingRoot : IIdentitySettingRoot
	{
		private readonly IdentitySettingRootDto _identitySettingRootDto;

		private readonly IDictionary<string, IdentitySettingDto> _settingDictionary;

		public IdentitySettingRoot(IdentitySettingRootDto identitySettingRootDto)
		{
			_identitySettingRootDto = identitySettingRootDto;

			// ToDictionary throws on a null list or on names differing only in case, so Settings
			// must hold each name once.
			_settingDictionary = identitySettingRootDto.Settings
				.ToDictionary(
					settingDto => settingDto.Name,
					settingDto => settingDto,
					StringComparer.OrdinalIgnoreCase);
		}

		public Guid IdentityId => _identitySettingRootDto.IdentityId;

		/// <summary>
		/// A new list is built on each read, so changing it leaves the stored settings untouched.
		/// </summary>
		public IReadOnlyCollection<IIdentitySetting> IdentitySettings =>
			_settingDictionary.Values.ToList();

		public IIdentitySetting GetSetting(string settingName)
		{
			// When the name is missing, the out value stays null, and SetSetting uses that null to
			// choose adding over updating.
			_settingDictionary.TryGetValue(settingName, out var identitySettingDto);
			return identitySettingDto;
		}

		public void SetSetting(string settingName, string settingValue, DateTime lastUpdatedUtc)
		{
			var identitySetting = GetSetting(settingName);

			if (identitySetting == null)
			{
				AddSetting(
					settingName,
					settingValue,
					lastUpdatedUtc);
			}
			else
			{
				// Example: with "Theme" stored, SetSetting("theme", null, t) finds it, sets Value
				// to "" and LastUpdatedUtc to t.
				identitySetting.Value = settingValue ?? string.Empty;
				identitySetting.LastUpdatedUtc = lastUpdatedUtc;
			}
		}

		public void SetSettingFrom(IIdentitySetting identitySetting)
		{
			SetSetting(
				identitySetting.Name,
				identitySetting.Value,
				identitySetting.LastUpdatedUtc);
		}

		/// <summary>
		/// The copy is not added to this root.
		/// </summary>
		public IIdentitySetting GetClone(IIdentitySetting identitySetting)
			=> new IdentitySettingDto
			{
				Name = identitySetting.Name,
				Value = identitySetting.Value ?? string.Empty,
				LastUpdatedUtc = identitySetting.LastUpdatedUtc
			};

		IdentitySettingRootDto IIdentitySettingRoot.ToIdentitySettingRootDto()
			=> new IdentitySettingRootDto
			{
				IdentityId = IdentityId,
				Settings = IdentitySettings
					.Select(
						s => new IdentitySettingDto
						{
							LastUpdatedUtc = s.LastUpdatedUtc,
							Name = s.Name,
							Value = s.Value
						})
					.ToList()
			};

		private void AddSetting(string settingName, string settingValue, DateTime lastUpdatedUtc)
		{
			var identitySettingDto = new IdentitySettingDto
				{
					Name = settingName,
					Value = settingValue ?? string.Empty,
					LastUpdatedUtc = lastUpdatedUtc
				};

			// The same object goes into both stores, so later updates also reach the DTO list.
			_settingDictionary.Add(settingName, identitySettingDto);
			_identitySettingRootDto.Settings.Add(identitySettingDto);
		}
	}
}
