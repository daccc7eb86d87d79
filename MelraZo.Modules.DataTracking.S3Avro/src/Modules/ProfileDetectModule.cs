/*
 * Turns a user profile into a Profile analytics row, for the initial state (Init) or an edit
 * (Change), and appends each row to a list. SerializeAvroDataToFileAync writes that list to
 * Profile.avro in Directory when it is non-empty, and Clear empties it.
 */
using MelraZo.Interfaces.Account.Model;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class ProfileDetectModule : BaseDetectModule, IProfileDetectModule
    {
        private const string AvroDataFileName = @"Profile.avro";

        private IList<Profile> _profiles = new List<Profile>();

        public override Task SerializeAvroDataToFileAync()
        {
            // With no rows, an already completed task is returned and no file is written.
            if (_profiles.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            var fileName = Path.Combine(Directory, AvroDataFileName);
            return dcsService.SerializeAvroDataToFileAync(_profiles, S3AvroService.Metas, fileName);
        }

        public override void Clear()
        {
            _profiles.Clear();
        }

        public void Init(UserProfile profile)
        {
            var profileAvro = GetProfile(profile);
            profileAvro.ActionType = ProfileActionTypes.Init;
            _profiles.Add(profileAvro);
        }

        public void Change(UserProfile profile)
        {
            var profileAvro = GetProfile(profile);
            profileAvro.ActionType = ProfileActionTypes.Changed;
            _profiles.Add(profileAvro);
        }

        /// <summary>
        /// Null text fields become empty. The cast applies to TotalDays before the integer division
        /// by 365, measured from local DateTime.Now, so 10,000 days since BirthDay gives Age 27.
        /// BirthDay is written as yyyy-MM-dd, and any gender other than Male is recorded as Female.
        /// </summary>
        private Profile GetProfile(UserProfile profile)
        {
            return
                new Profile
                {
                    NickName = profile.NickName ?? string.Empty,
                    FirstName = profile.FirstName ?? string.Empty,
                    LastName = profile.LastName ?? string.Empty,
                    AboutMe = profile.AboutMe ?? string.Empty,
                    Age = (int)(DateTime.Now - profile.BirthDay).TotalDays / 365,
                    BirthDay = profile.BirthDay.ToString("yyyy-MM-dd"),
                    City = profile.City ?? string.Empty,
                    Country = profile.Country ?? string.Empty,
                    Gender = profile.Gender == UserGender.Male ? Genders.Male : Genders.Female,
                    Language = profile.Language ?? string.Empty,
                    Timestamp = S3AvroFormater.GetUtcNow()
                };
        }
    }
}
