/*
 * Builds a Unity AudioClip from the bytes of a 16-bit PCM WAV file. It reads the channel count and
 * sample rate from fixed header offsets and walks the RIFF chunks to reach the sample data. Each
 * little-endian sample becomes a float in [-1, 1), and the left channel is handed to a one-channel
 * clip.
 */
using UnityEngine;


public class AudioUtils
{
	public AudioUtils ()
	{
		
	}
	
	public static AudioClip CreateAudioClip(byte[] wav)
    {
        // Only the low byte of the channel field at offset 22 is read; the sample rate is the
        // 4-byte value at offset 24.
        int channels    = wav[22];
        int sampleRate  = BytesToInt(wav, 24);

        int i = 12;

        while(wav[i]!='d' || wav[i + 1]!='a' || wav[i + 2]!='t' || wav[i + 3]!='a')
        {
            i += 4;
            
            // Chunk sizes are little-endian: bytes 16, 0, 0, 0 give 16, so the scan skips the
            // 8-byte chunk header plus 16 bytes of content.
            int chunkSize = wav[i] + wav[i + 1] * 256 + wav[i + 2] * 65536 + wav[i + 3] * 16777216;

            i += 4 + chunkSize;
        }
        
        // Steps over the data chunk's ID and size. Whole samples after that are read.
        i += 8;
        // Two bytes per sample; for stereo the count is halved into frames, so 8000 data bytes of
        // stereo give 2000 frames.
        int samples = (wav.Length - i) / 2;
        
        if(channels == 2)
        {
            samples /= 2;
        }
        
        float[] left    = new float[samples];
        float[] right   = channels == 2 ? new float[samples] : null;

        int offset = 0;
        while (offset < samples)
        {
            left[offset] = BytesToFloat(wav[i], wav[i + 1]);
            i += 2;
            if(channels == 2)
            {
                right[offset] = BytesToFloat(wav[i], wav[i + 1]);
                i += 2;
            }
            offset++;
        }

        // The clip has one channel and receives only the left samples, so stereo input plays as
        // its left channel.
        AudioClip result    = AudioClip.Create(string.Empty, samples, 1, sampleRate, false);
        result.SetData(left, 0);
        return result;
    }

    private static float BytesToFloat(byte firstByte, byte secondByte)
    {
        // Example: bytes 0x00, 0x80 form short -32768, giving -1.0; bytes 0xFF, 0x7F give
        // 32767/32768.
        short tmp   = (short)((secondByte << 8) | firstByte);
        return tmp / 32768.0f;
    }

    private static int BytesToInt(byte[] bytes, int offset = 0)
    {
        int value   = 0;
        for (int i = 0; i < 4; i++)
        {
            // Little-endian: bytes 0x44, 0xAC, 0x00, 0x00 give 44100.
            value |= ((int)bytes[offset + i]) << (i * 8);
        }
        
        return value;
    }

}
