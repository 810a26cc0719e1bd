using System;
using UnityEngine;

/// <summary>
/// Serializable holder of the mute flag and the BGM, voice and SE volumes; Init restores the same
/// values the field initializers give.
/// </summary>
[Serializable]
        public class SoundVolume
        {
    public bool Mute;
    public float BGM = 0.8f;
    public float Voice = 1f;
    public float SE = 1f;

            /// <summary>
            /// 初期化
            /// </summary>
            public void Init()
            {
                this.BGM = .8f;
                this.Voice = 1f;
                this.SE = 1f;
                this.Mute = false;
            }
        }
