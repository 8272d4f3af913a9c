/*
 * Describes one scene. SceneConfig holds its ID, map, size, food and virus settings, a time value,
 * star range, names, picture and details, plus lists of block info, food pictures, SceneTrap and
 * SceneEvent entries and int event numbers. Every list is created by its field initializer, so a
 * new SceneConfig has empty lists rather than null ones. SceneEvent and SceneTrap are plain text
 * and picture records, and SceneEvent adds a speak string and an int type.
 */
using System.Collections.Generic;   //using namespace

// Scene配置信息
public class SceneConfig
{
    public int          Id;
    public string       Map;
    public List<BlockInfo>  BlockInfos = new List<BlockInfo>();
    public int          GameMass;
    public int          Height;
    public int          MaxFood;
    public int          MaxFood2;
    public int          MaxFood3;
    public int          MaximumNumber;
    public string       RandomTrap;
    public string       SceneCollision;
    public int          Width;
    public int          defaultVirusMass;
    public int          foodMass;
    public int          foodMass2;
    public int          foodMass3;
    public int          maxVirus;
    public int          time;
    public string       sFoodModel2;
    public string       sFoodModel3;
    public List<string>       foodpictures = new List<string>();
    public List<SceneTrap>    traps = new List<SceneTrap>();
    public List<SceneEvent>   events = new List<SceneEvent>();
    public List<int>    happenevents = new List<int>();
    public int          minstar;
    public int          maxstar;
    public int          scenetype;
    public string       scenename;
    public string       scenepicture;
    public string       scenedetails;
}

public class SceneEvent
{
    public string       detail;
    public string       picture;
    public string       speak;
    public int          type;
}

public class SceneTrap
{
    public string       detail;
    public string       picture;
}
