/*
 * Collects onboarding events into two lists: introduction actions and per-feature actions. When
 * serialized, each non-empty list is written to its own Avro file in Directory. The three feature
 * methods differ only in the action type they record. IntroductionClosed appends an introduction
 * row with just ActionType set, and Clear empties both lists.
 */
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class OnboardingDetectModule : BaseDetectModule, IOnboardingDetectModule
    {
        public OnboardingDetectModule()
        {

        }

        /// <summary>
        /// Names of the two output files, combined with Directory when serializing.
        /// </summary>
        public const string OnboardingIntroductionFileName = @"OnboardingIntroduction.avro";
        public const string OnboardingFeatureFileName = @"OnboardingFeature.avro";

        private List<OnboardingIntroduction> _introductions = new List<OnboardingIntroduction>();
        private List<OnboardingFeature> _features = new List<OnboardingFeature>();

        public override Task SerializeAvroDataToFileAync()
        {
            var onboardingIntroductionFileName = Path.Combine(Directory, OnboardingIntroductionFileName);
            var onboardingFeatureFileName = Path.Combine(Directory, OnboardingFeatureFileName);

            var tasks = new List<Task>();
            // An empty list gets no write, so its file is left untouched.
            if (_introductions.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_introductions, S3AvroService.Metas, onboardingIntroductionFileName));
            }

            if (_features.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_features, S3AvroService.Metas, onboardingFeatureFileName));
            }

            // Both writes run concurrently and the combined task finishes when both have finished.
            // With nothing to write, an already completed task is returned.
            return tasks.Count > 0 ? Task.WhenAll(tasks) : Task.FromResult<object>(null);
        }

        public override void Clear()
        {
            _introductions.Clear();
            _features.Clear();
        }

        public void FeatureBeenGoThrough(string featureName)
        {
            // featureName is stored as given, nulls included, and no timestamp is set on
            // onboarding rows in this module.
            var model = new OnboardingFeature();
            model.FeatureName = featureName;
            model.ActionType = OnboardingFeatureActionTypes.GoThrough;

            _features.Add(model);
        }

        public void FeatureOpened(string featureName)
        {
            var model = new OnboardingFeature();
            model.FeatureName = featureName;
            model.ActionType = OnboardingFeatureActionTypes.Open;

            _features.Add(model);
        }

        public void FeatureSkipped(string featureName)
        {
            var model = new OnboardingFeature();
            model.FeatureName = featureName;
            model.ActionType = OnboardingFeatureActionTypes.Skip;

            _features.Add(model);
        }

        public void IntroductionClosed()
        {
            var model = new OnboardingIntroduction();
            model.ActionType = OnboardingIntroductionActionTypes.Close;

            _introductions.Add(model);
        }
    }
}
