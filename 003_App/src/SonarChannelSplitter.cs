/*
 * Splits every recorded sample in channelSegments into a downLow sample and a downHigh sample,
 * each holding half of every raw record. The new samples are stored per channel in
 * ChannelSegments.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;

internal sealed class SonarChannelSplitter : SonarRecorder
{
    public SonarChannelSplitter(eSonarType type) : base(type)
    {
    }
    public override void Unbind()
    {
        // The dictionary is replaced on each call, so results from an earlier split are discarded
        // rather than appended to.
        ChannelSegments = new Dictionary<eSonarChannel, List<SonarSample>>
            {{eSonarChannel.downLow,new List<SonarSample>()}, {eSonarChannel.downHigh,new List<SonarSample>()}};
        foreach (var p in channelSegments)
        {
            // Integer division drops the last byte of an odd width: a MinWidth of 101 gives halves
            // of 50, and byte 100 is not copied.
            int halfSize = p.MinWidth / 2;
            // Both halves copy the source sample and then override the channel, the width, a zero
            // depth and a positive altitude.
            var pulseLow=new SonarSample(p) {Channel = eSonarChannel.downLow, MinWidth = halfSize, Depth_m = 0, 
                Altitude_m = Math.Abs(p.Altitude_m)};
            var pulseHigh =new SonarSample(p) {Channel = eSonarChannel.downHigh, MinWidth = halfSize, Depth_m = 0,
                Altitude_m = Math.Abs(p.Altitude_m)};
            foreach (var samples in p.RawRecords)
            {
                var samplesLow = new byte[halfSize];
                var samplesHigh = new byte[halfSize];
                for (int i = 0; i < halfSize; i++)
                {
                    // The low half is written in reverse and the high half in order: with halfSize
                    // 4, samplesLow holds bytes 3,2,1,0 and samplesHigh holds bytes 4,5,6,7.
                    samplesLow[i] = samples[halfSize-1-i];
                    samplesHigh[i] = samples[i+halfSize];
                }
                pulseLow.RawRecords.Add(samplesLow);
                pulseHigh.RawRecords.Add(samplesHigh);
            }
            ChannelSegments[eSonarChannel.downLow].Add(pulseLow);
            ChannelSegments[eSonarChannel.downHigh].Add(pulseHigh);
        }
    }
}
