using LorroZo.Core;

public sealed class SonarFileInfo
{
    private long _id;
    private eSonarChannel myChannel; private eSonarType mySonarType;
    private string _displayName;
    private long _dataSize;
    private int _frequency, _pingCount, _beamCount, _headCount;
    public SonarFileInfo() {}

    public long Id { get => _id; set => _id = value; }
    public eSonarChannel GetChannel() { return myChannel; }
    public void SetChannel(eSonarChannel value) { myChannel = value; }
    public eSonarType GetSonarType() { return mySonarType; }
    public void SetSonarType(eSonarType value) { mySonarType = value; }
    public string Filename { get => _displayName; set => _displayName = value; }
    public long GetDataSize() { return _dataSize; }
    public void SetDataSize(long value) { _dataSize = value; }
    public int Frequency { get => _frequency; set => _frequency = value; }
    public int PingCount { get => _pingCount; set => _pingCount = value; }
    public int GetBeamCount() { return _beamCount; }
    public void SetBeamCount(int value) { _beamCount = value; }
    public int GetHeadCount() { return _headCount; }
    public void SetHeadCount(int value) { _headCount = value; }
}
