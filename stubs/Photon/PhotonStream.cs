// Stand-in for Photon PUN 1.x: PhotonStream, the values OnPhotonSerializeView writes or reads.
using System.Collections.Generic;

public class PhotonStream
{
	public readonly bool isWriting;
	public readonly List<object> data;
	int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}


	public void SendNext(object obj)
	{
		if (isWriting)
		{
			data.Add(obj);
		}
	}

	public object ReceiveNext()
	{
		return isWriting ? null : data[readIndex++];
	}

	public object[] ToArray()
	{
		return data.ToArray();
	}
}
