/*
 * Covers LightData and AudioData. Settings and signal connections made before Reload must act on
 * the reloaded object's Light or AudioSource. AudioData reports playback through an outgoing
 * signal and a stopped callback, and adding either component gives the object a gizmo child.
 * Signal-driven values are read back at once, while playback state is read after Engine.Step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Lights, audio and gizmos.
    /// </summary>
    [Collection("Engine")]
    public class LightAudioGizmoTests : SceneTest
    {
        #region Methods
        [Fact]
        public void SavedLightSettingsReachTheRestoredLight()
        {
            GameObject lamp = New("Lamp");
            var data = lamp.AddComponent<LightData>();
            data.ChangeColor(Color.red);
            data.ChangeRange(5f);
            data.ChangeIntensity(2f);
            data.ChangeLightType(LightType.Spot);
            data.ChangeInnerSpotAngle(10f);
            data.ChangeOuterSpotAngle(40f);
            data.ChangeIsShadowEnabled(false);

            // Assert.Single requires exactly one Light under the reloaded lamp and returns it.
            Light light = Assert.Single(Reload(lamp).GetComponentsInChildren<Light>());

            // The outer spot angle is expected in Light.spotAngle, and disabled shadows as
            // LightShadows.None.
            Assert.Equal((Color.red, 5f, 2f, LightType.Spot, 10f, 40f, LightShadows.None),
                (light.color, light.range, light.intensity, light.type, light.innerSpotAngle, light.spotAngle, light.shadows));
        }

        [Fact]
        public void RangeAndIntensityFollowTheirSignals()
        {
            GameObject lamp = New("Lamp");
            var data = lamp.AddComponent<LightData>();
            var rangeInt = Signal<IntSignal>("Lamp range int");
            var rangeFloat = Signal<FloatSignal>("Lamp range float");
            var on = Signal<BoolSignal>("Lamp on");
            var intensityInt = Signal<IntSignal>("Lamp intensity int");
            var intensityFloat = Signal<FloatSignal>("Lamp intensity float");
            data.RangeSignalConnector.AddIncoming(rangeInt.Id);
            data.RangeSignalConnector.AddIncoming(rangeFloat.Id);
            data.IntensitySignalConnector.AddIncoming(on.Id);
            data.IntensitySignalConnector.AddIncoming(intensityInt.Id);
            data.IntensitySignalConnector.AddIncoming(intensityFloat.Id);
            // The connectors are wired before Reload, so the checks below show that the
            // connections survive it.
            Light light = Reload(lamp).transform.GetComponentInChildren<Light>();

            // Range takes int and float signals, 15 becoming 15f. Intensity also takes a bool,
            // true giving 1 and false 0, and whichever signal changed last sets the value.
            rangeInt.ChangeValue(15);
            Assert.Equal(15f, light.range);
            rangeFloat.ChangeValue(7.5f);
            Assert.Equal(7.5f, light.range);
            intensityInt.ChangeValue(3);
            Assert.Equal(3f, light.intensity);
            intensityFloat.ChangeValue(0.5f);
            Assert.Equal(0.5f, light.intensity);
            on.ChangeValue(true);
            Assert.Equal(1f, light.intensity);
            on.ChangeValue(false);
            Assert.Equal(0f, light.intensity);
        }

        [Fact]
        public void SignalsPlayPauseAndStopTheRestoredClip()
        {
            AudioData audio = Speaker(out AudioClip clip);
            var play = Signal<BoolSignal>("Speaker play");
            var pause = Signal<BoolSignal>("Speaker pause");
            var stop = Signal<BoolSignal>("Speaker stop");
            var playStop = Signal<BoolSignal>("Speaker play/stop");
            var volume = Signal<FloatSignal>("Speaker volume");
            var isPlaying = Signal<BoolSignal>("Speaker is playing");
            audio.PlaySignalConnector.AddIncoming(play.Id);
            audio.PauseSignalConnector.AddIncoming(pause.Id);
            audio.StopSignalConnector.AddIncoming(stop.Id);
            audio.PlayStopSignalConnector.AddIncoming(playStop.Id);
            audio.VolumeSignalConnector.AddIncoming(volume.Id);
            audio.IsPlayingSignalConnector.AddOutgoing(isPlaying.Id);
            var source = Reload(audio.gameObject).GetComponent<AudioSource>();
            Assert.Same(clip, source.clip);

            // Play and pause are checked through the outgoing is-playing signal after a frame; the
            // later checks read the AudioSource directly.
            play.ChangeValue(true);
            Engine.Step();
            Assert.True(isPlaying.Value);
            pause.ChangeValue(true);
            Engine.Step();
            Assert.False(isPlaying.Value);
            // Reading the time after the pause lets the next Play be checked as a resume: the time
            // stays put, whereas Stop below resets it to 0.
            float pausedAt = source.time;
            play.ChangeValue(true);
            Assert.True(source.isPlaying);
            Assert.Equal(pausedAt, source.time); // resumed, not restarted
            stop.ChangeValue(true);
            Assert.Equal((false, 0f), (source.isPlaying, source.time));
            // The play/stop signal plays on true and stops on false.
            playStop.ChangeValue(true);
            Assert.True(source.isPlaying);
            playStop.ChangeValue(false);
            Assert.False(source.isPlaying);
            volume.ChangeValue(0.25f);
            Assert.Equal(0.25f, source.volume);
        }

        [Fact]
        public void ASpeakerSavedWithoutAClipRestoresWithItsSignals()
        {
            // Nothing calls SetAsset here, so the speaker is saved without a clip; its volume
            // connection must still work after Reload.
            var audio = New("Speaker").AddComponent<AudioData>();
            var volume = Signal<FloatSignal>("Speaker volume");
            audio.VolumeSignalConnector.AddIncoming(volume.Id);

            var source = Reload(audio.gameObject).GetComponent<AudioSource>();

            volume.ChangeValue(0.25f);
            Assert.Equal(0.25f, source.volume);
        }

        /// <summary>
        /// Pausing fires no stop callback, and playing to the end fires it once. The three extra
        /// frames check that it is not repeated, and an explicit Stop fires it again, making two.
        /// </summary>
        [Fact]
        public void StopCallbackRunsOnceWhenPlaybackEnds()
        {
            AudioData audio = Speaker(out _);
            int stops = 0;
            audio.RegisterOnStoppedCallback(() => stops++);

            audio.Play();
            Engine.Step();
            audio.Pause();
            Engine.Step();
            Engine.Step();
            Assert.Equal(0, stops);
            audio.Play();
            // StepUntil runs at most 2000 frames and fails the test if the clip is still playing
            // by then.
            Builder.StepUntil(() => !audio.IsPlaying);
            for (int i = 0; i < 3; i++)
            {
                Engine.Step();
            }
            Assert.Equal(1, stops);
            audio.Play();
            audio.Stop();
            Assert.Equal(2, stops);
        }

        /// <summary>
        /// Adding the components alone is expected to add LightGizmo(Clone) and AudioGizmo(Clone)
        /// as direct children. Unity names instantiated copies with the (Clone) suffix, and
        /// enumerating a Transform yields only its direct children.
        /// </summary>
        [Fact]
        public void TheStartsGizmoSpawnerGivesLightsAndSpeakersTheirGizmo()
        {
            GameObject lamp = New("Lamp");
            lamp.AddComponent<LightData>();
            GameObject speaker = New("Speaker");
            speaker.AddComponent<AudioData>();

            Assert.Contains("LightGizmo(Clone)", lamp.transform.Cast<Transform>().Select(t => t.name));
            Assert.Contains("AudioGizmo(Clone)", speaker.transform.Cast<Transform>().Select(t => t.name));
        }

        /// <summary>
        /// A speaker playing a half-second clip from the asset database.
        /// </summary>
        private AudioData Speaker(out AudioClip clip)
        {
            // 4000 samples on one channel at 8000 Hz gives 4000 / 8000 = 0.5 s of audio.
            clip = AudioClip.Create("Beep", 4000, 1, 8000, false);
            Guid clipId = AddAsset(AssetTypes.Audio, clip);
            var audio = New("Speaker").AddComponent<AudioData>();
            audio.SetAsset(clipId);
            return audio;
        }
        #endregion
    }
}
