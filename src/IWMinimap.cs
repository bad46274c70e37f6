/*
 * Builds a minimap by rendering each level cell from an overhead camera and packing the cells into
 * square tiles cached on disk as JPG files, then shows the tiles as UI textures that move and
 * rotate with the player. On its first frame, Update reads the cell keys from IWManager, finds
 * their x/y bounds and starts the _CreateMinimap coroutine. The coroutine reuses cached tiles
 * whose version matches the level version, renders the rest, creates one UI cell per tile and
 * hides the minimap. After Show(true) enables the component again, Update scrolls the tiles and
 * loads or frees each tile's texture as it enters or leaves the panel's view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Serialization;


public class IWMinimap : MonoBehaviour
{
    /// <summary>
    /// Capture camera. RenderMapCell reads its targetTexture, so that texture must be at least Size
    /// by Size pixels. The camera is parented to each cell during capture and disabled when the
    /// build ends.
    /// </summary>
    public Camera _cam;
    public GameObject MinimapCellPrefab;
    public Light SunLight;
    public UIPanel MinimapPanel;
    public Transform MinimapParent;
    public GameObject MinimapArrow;

    /// <summary>
    /// Pixel width of one cell inside a tile; with MapTexSize 512, a tile holds 512 / 64 = 8 cells
    /// along each side.
    /// </summary>
    public int Size = 64;
    public int MapTexSize = 512;

    /// <summary>
    /// Update scrolls the tiles and streams their textures only once this is set.
    /// </summary>
    protected bool _done;
    /// <summary>
    /// Makes the first enabled Update do the one-time setup, after Start has filled _cacheFiles.
    /// </summary>
    protected bool _start = true;

    protected IWManager _iw;
    /// <summary>
    /// Cell keys not yet rendered or matched to a cache file. Each key is an "x_y" string split at
    /// its first underscore, and keys are removed one tile at a time as the build advances.
    /// </summary>
    protected BetterList<string> _keys;
    /// <summary>
    /// Per-tile texture data keyed "texx_texy"; filled during the build and cleared once the UI
    /// cells hold references to it.
    /// </summary>
    protected Dictionary<string, IWMinimapTextureData> _txs = new Dictionary<string, IWMinimapTextureData>();
    /// <summary>
    /// The bounds start at the opposite extremes, so the first parsed key sets all four.
    /// </summary>
    protected int _minx = Int32.MaxValue;
    protected int _maxx = Int32.MinValue;
    protected int _miny = Int32.MaxValue;
    protected int _maxy = Int32.MinValue;
    protected int _cntpertex;
    /// <summary>
    /// File list taken once in Start. It stays null if listing failed, and then every tile is
    /// rendered again.
    /// </summary>
    protected string[] _cacheFiles;
    /// <summary>
    /// Render settings saved before capture and restored when the build ends.
    /// </summary>
    protected bool _fog;
    protected Color _sunColor;
    protected Color _ambientColor;
    protected BetterList<IWMinimapCellData> _minimapCells = new BetterList<IWMinimapCellData>();
    /// <summary>
    /// Total of all SetMapShift calls; it is subtracted from the player position before scrolling.
    /// </summary>
    protected Vector3 _shift = Vector3.zero;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the last instance to wake is the one returned.
    /// </summary>
    private static IWMinimap _instance;

    /// <summary>
    /// Scratch list of keys found for the current tile. Keys are collected during the scan and
    /// removed afterwards, so _keys does not change while it is being indexed.
    /// </summary>
    private BetterList<string> _proclst = new BetterList<string>();

    public static IWMinimap Instance => _instance;
    public int MinX => _minx;
    public int MinY => _miny;
    public int MaxX => _maxx;
    public int MaxY => _maxy;

    public int Progress
    {
        get
        {
            if (_iw != null && _keys != null)
            {
                // Multiplication comes before division: with 200 cells and 50 keys left, 50 * 100
                // / 200 = 25, so 75 is returned.
                return (100 - _keys.Count * 100 / _iw.Cells.Count);
            }
            return 0;
        }
    }

    public bool IsReady()
    {
        return _done;
    }

    void Awake()
    {
        _instance = this;
    }


    /// <summary>
    /// Background pixels, built once with a fixed opaque color, copied into each rebuilt tile, and
    /// dropped when the build ends.
    /// </summary>
    private Color32[] _backColor;

    // Use this for initialization
    void Start()
    {
        // Integer division; a MapTexSize that is not a multiple of Size leaves an unused strip at
        // the tile edge.
        _cntpertex = MapTexSize / Size;

        try
        {
            // A listing failure is only logged, leaving _cacheFiles null.
            _cacheFiles = UnifiedIO.Directory.EnumerateFiles("");
        }
        catch (Exception ex)
        {
            Debug.Log("IWMinimap Start: " + ex.Message);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_start)
        {
            _start = false;
            _iw = IWManager.Instance;
            _keys = new BetterList<string>();
            foreach (string k in _iw.Cells.Keys)
            {
                _keys.Add(k);
                int pos = k.IndexOf("_");
                // Each key must hold an integer on both sides of the underscore, or Int32.Parse
                // throws.
                int x = Int32.Parse(k.Substring(0, pos));
                int y = Int32.Parse(k.Substring(pos + 1));
                if (x < _minx) _minx = x;
                if (x > _maxx) _maxx = x;
                if (y < _miny) _miny = y;
                if (y > _maxy) _maxy = y;
            }
            Debug.Log("Map size: " + (_maxx - _minx).ToString() + " x " + (_maxy - _miny).ToString() + ", min=(" + _minx.ToString() + ", " + _miny.ToString() + "), max=(" + _maxx.ToString() + ", " + _maxy.ToString() + ")");
            StartCoroutine(_CreateMinimap());
        }

        if (_done)
        {
            IWPlayer player = IWPlayer.Instance;
            if (player)
            {
                Vector3 ppos = player.Transf.position - _shift;
                // Converts world units to minimap pixels at Size pixels per 108 units; world z
                // drives minimap x and negated world x drives minimap y. With Size 64 and the
                // player 54 units along z, the tiles shift 32 pixels.
                Vector3 shift = new Vector3(ppos.z * Size / 108.0f, -ppos.x * Size / 108.0f, 0);
                foreach (IWMinimapCellData d in _minimapCells)
                {
                    d.MinimapCell.localPosition = d.BasePos + shift;
                }
                // The whole map turns with the player's yaw, offset by 90 degrees.
                MinimapParent.localEulerAngles = new Vector3(0, 0, player.Transf.localEulerAngles.y - 90.0f);
                foreach (IWMinimapCellData d in _minimapCells)
                {
                    // Textures load only while their tile is visible in the panel and are
                    // destroyed when it goes out of view, which keeps few tiles in memory.
                    if (MinimapPanel.IsVisible(d.UITex))
                    {
                        if (d.TextureData.tex == null)
                        {
                            Debug.Log("IWMinimap: loading " + d.TextureData.path);
                            try
                            {
                                byte[] fileData = UnifiedIO.File.ReadBytes(d.TextureData.path);
                                // LoadImage replaces this size with the size of the decoded JPG.
                                d.TextureData.tex = new Texture2D(MapTexSize, MapTexSize, TextureFormat.RGB24, false);
                                d.TextureData.tex.LoadImage(fileData);
                                d.TextureData.tex.Apply();
                                d.UITex.mainTexture = d.TextureData.tex;
                                d.UITex.enabled = true;
                            }
                            catch (Exception ex)
                            {
                                Debug.Log("IWMinimap loading: " + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        if (d.TextureData.tex != null)
                        {
                            d.UITex.mainTexture = null;
                            DestroyImmediate(d.TextureData.tex);
                            // Clearing the reference makes the tile load from disk again the next
                            // time it becomes visible.
                            d.TextureData.tex = null;
                            d.UITex.enabled = false;
                        }
                    }
                }
            }
        }
    }

    IEnumerator _CreateMinimap()
    {
        _fog = RenderSettings.fog;
        // Fog is turned off, the sun set to white and ambient light set to grey during capture;
        // all three are restored at the end.
        RenderSettings.fog = false;
        _sunColor = SunLight.color;
        SunLight.color = Color.white;
        _ambientColor = RenderSettings.ambientLight;
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
        // Cache prefix is the save file name without folder or extension, lower-cased:
        // "saves/Town.map" becomes "town". The name must contain a dot.
        string cacheFileName = _iw.SavePath.Substring(_iw.SavePath.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        cacheFileName = cacheFileName.Substring(0, cacheFileName.LastIndexOf(".")).ToLower();
        while (_keys.Count > 0)
        {
            // The last remaining key chooses the tile, and every remaining key in that tile is
            // handled in the same pass.
            string k = _keys[_keys.Count - 1];
            int pos = k.IndexOf("_");
            int x = Int32.Parse(k.Substring(0, pos));
            int y = Int32.Parse(k.Substring(pos + 1));
            // Tile x runs from the largest cell x downwards. With _maxx 20, _miny -5 and 8 cells
            // per tile, cell "13_3" lands in tile "0_1" at offset (7, 0).
            int texx = (_maxx - x) / _cntpertex;
            int texy = (y - _miny) / _cntpertex;
            string texkey = texx.ToString() + "_" + texy.ToString();
            string savename = cacheFileName + texkey;
            bool exist = false;
            if (_cacheFiles != null)
            {
                foreach (string f in _cacheFiles)
                {
                    // The file name starts with the prefix, the tile key and a dash; a cached
                    // name whose version differs from the current level version is deleted and
                    // the tile rebuilt.
                    if (f.Substring(f.LastIndexOfAny(new char[] { '/', '\\' }) + 1).ToLower().StartsWith(savename + "-"))
                    {
                        // The version is the text between the last dash and the last dot, so
                        // "town0_1-3.jpg" yields "3". Text that is not an integer makes
                        // Int32.Parse throw.
                        int z = f.LastIndexOf("-");
                        string t = f.Substring(z + 1, f.LastIndexOf(".") - z - 1);
                        if (IWManager.Instance.LevelVersion == Int32.Parse(t))
                        {
                            exist = true;
                        }
                        else
                        {
                            exist = false;
                            try
                            {
                                UnifiedIO.File.Delete(f);
                            }
                            catch (Exception ex)
                            {
                                Debug.Log("IWMinimap delete: " + ex.Message);
                            }
                        }
                        // Only the first file with the matching prefix is checked.
                        break;
                    }
                }
            }
            if (!exist)
            {
                // need to create map texture
                if (_texture == null)
                {
                    // A single working texture is reused for every rebuilt tile and destroyed
                    // after the loop.
                    _texture = new Texture2D(MapTexSize, MapTexSize, TextureFormat.RGB24, false);
                }
                if (_backColor == null)
                {
                    _backColor = new Color32[MapTexSize * MapTexSize];
                    Color32 col = new Color32();
                    for (int i = 0; i < _backColor.Length; ++i)
                    {
                        col = _backColor[i];
                        col.a = 255;
                        col.r = 113;
                        col.g = 130;
                        col.b = 93;
                        _backColor[i] = col;
                    }
                }
                // Each tile starts as background, so grid positions with no cell keep the
                // background color.
                _texture.SetPixels32(_backColor);
                int i2=0;
                // The scan covers every remaining key, including the one picked at the top of the
                // loop.
                while(i2<_keys.Count) {
                    k = _keys[i2];
                    pos = k.IndexOf("_");
                    x = Int32.Parse(k.Substring(0, pos));
                    y = Int32.Parse(k.Substring(pos + 1));
                    int texx2 = (_maxx - x) / _cntpertex;
                    int texy2 = (y - _miny) / _cntpertex;
                    if (texx2 == texx && texy2 == texy)
                    {
                        _proclst.Add(k);
                        int offx = (_maxx - x) % _cntpertex;
                        int offy = (y - _miny) % _cntpertex;
                        IWCellData data = _iw.Cells[k];
                        // Gets a live cell object for the key from IWManager; the cell is released
                        // again once it has been captured.
                        IWCell cell = _iw.GetCell(x, y, data.altitude, -1, IWDirection.IWEast);
                        _cam.transform.parent = cell.Transf;
                        _cam.transform.localPosition = new Vector3(0, 100, 0);
                        // Waiting lets the camera render from its new position before the pixels
                        // are read, so each rendered cell costs one frame.
                        yield return new WaitForEndOfFrame();
                        RenderMapCell(_texture, offx, offy);
                        _cam.transform.parent = null;
                        _iw.ReleaseCell(cell);
                    }
                    i2++;
                }
                foreach (string p in _proclst)
                {
                    _keys.Remove(p);
                }
                _proclst.Clear();

                // write file
                byte[] bytes = _texture.EncodeToJPG();
                try
                {
                    UnifiedIO.File.WriteBytes(cacheFileName + texkey + "-" + _iw.LevelVersion + ".jpg", bytes);
                }
                catch (Exception ex)
                {
                    Debug.Log("IWMinimap: save " + ex.Message);
                }
            }
            else
            {
                // A valid cache file exists, so the tile's keys are dropped without rendering.
                for (int i = 0; i < _keys.Count; ++i)
                {
                    k = _keys[i];
                    pos = k.IndexOf("_");
                    x = Int32.Parse(k.Substring(0, pos));
                    y = Int32.Parse(k.Substring(pos + 1));
                    int texx2 = (_maxx - x) / _cntpertex;
                    int texy2 = (y - _miny) / _cntpertex;
                    if (texx2 == texx && texy2 == texy)
                    {
                        _proclst.Add(k);
                    }
                }
                foreach (string p in _proclst)
                {
                    _keys.Remove(p);
                }
                _proclst.Clear();
            }
            // Every key of this tile was removed in this pass, so a tile key is added only once.
            // The texture stays null until Update loads it.
            _txs.Add(texkey, new IWMinimapTextureData(null, true, cacheFileName + texkey + "-" + _iw.LevelVersion + ".jpg"));
        }
        if (_texture != null) DestroyImmediate(_texture);

        _proclst.Release();

        foreach (string texkey in _txs.Keys)
        {
            IWMinimapTextureData texdata = _txs[texkey];
            int pos = texkey.IndexOf("_");
            int x = Int32.Parse(texkey.Substring(0, pos));
            int y = Int32.Parse(texkey.Substring(pos + 1));
            // With Size 64, MapTexSize 512, _maxx 20 and _miny -5: tx = 1312 and ty = -352, so
            // tile "0_1" is placed at (-1312, 160).
            int tx = _maxx * Size + Size / 2;
            int ty = _miny * Size - Size / 2;
            GameObject celemgo = GameObject.Instantiate(MinimapCellPrefab) as GameObject;
            UITexture tex = celemgo.GetComponent<UITexture>();
            celemgo.transform.parent = MinimapParent;
            celemgo.transform.localPosition = new Vector3(x * MapTexSize - tx, y * MapTexSize + ty, 0);
            celemgo.transform.localScale = Vector3.one;
            IWMinimapCellData cdata = new IWMinimapCellData();
            cdata.MinimapCell = celemgo.transform;
            cdata.BasePos = celemgo.transform.localPosition;
            cdata.TextureData = texdata;
            cdata.UITex = tex;
            cdata.TexX = x;
            cdata.TexY = y;
            // Stays disabled until Update loads the tile's texture.
            tex.enabled = false;
            _minimapCells.Add(cdata);
        }
        _backColor = null;
        _txs.Clear();
        RenderSettings.fog = _fog;
        SunLight.color = _sunColor;
        RenderSettings.ambientLight = _ambientColor;
        _cam.enabled = false;
        // The loop ends only when _keys is empty, so this is true whenever the coroutine reaches
        // this point.
        _done = (_keys.Count == 0);

        // Also disables the component, so the minimap stays hidden and Update stays idle until
        // Show(true).
        Show(false);
    }

    /// <summary>
    /// Copies the bottom-left Size by Size pixels of the camera's render target into grid slot (x,
    /// y) of the tile.
    /// </summary>
    void RenderMapCell(Texture2D tx, int x, int y)
    {
        Debug.Log("RenderMapCell: " + x.ToString() + ", " + y.ToString());
        RenderTexture.active = _cam.targetTexture;
        tx.ReadPixels(new Rect(0, 0, Size, Size), x * Size, y * Size);
        RenderTexture.active = null;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Parents a marker to the tile that holds a given cell and positions it by the marker's offset
    /// from the cell center. Call this only after the build: if no tile matches, elem is left
    /// unchanged.
    /// </summary>
    public void AddMinimapElement(int cellx, int celly, int offsetx, int offsety, GameObject elem)
    {
        int texx = (_maxx - cellx) / _cntpertex;
        int texy = (celly - _miny) / _cntpertex;
        int offx = (_maxx - cellx) % _cntpertex;
        int offy = (celly - _miny) % _cntpertex;
        // The x offset is subtracted because tile x is reversed. With Size 64, offx 7 and offsetx
        // 0: 448 + 54 * 64 / 108 = 480, the center of the cell.
        int x = Size * offx + (54 - offsetx) * Size / 108;
        int y = Size * offy + (54 + offsety) * Size / 108;
        foreach (IWMinimapCellData d in _minimapCells)
        {
            if (d.TexX == texx && d.TexY == texy)
            {
                elem.transform.parent = d.MinimapCell;
                elem.transform.localScale = Vector3.one;
                elem.transform.localPosition = new Vector3(x, y, 0);
                break;
            }
        }
    }


    public void ChangeParents(UIPanel panel, Transform parent)
    {
        // Update rotates MinimapParent every frame, so the old parent is set back to no rotation
        // before the cells move away from it.
        MinimapParent.transform.rotation = Quaternion.identity;
        MinimapParent = parent;
        MinimapPanel = panel;
        foreach (IWMinimapCellData d in _minimapCells)
        {
            d.MinimapCell.parent = MinimapParent;
        }
    }

    /// <summary>
    /// Shifts add up; GetMapShift returns the running total.
    /// </summary>
    public void SetMapShift(Vector3 shift)
    {
        _shift += shift;
    }

    public Vector3 GetMapShift()
    {
        return _shift;
    }

    /// <summary>
    /// Also enables or disables this component, which starts or stops the scrolling and streaming
    /// done in Update.
    /// </summary>
    public void Show(bool show)
    {
        this.enabled = show;
        MinimapPanel.cachedGameObject.SetActive(show);
        MinimapArrow.SetActive(show);
    }

    public void ShowArrow(bool show)
    {
        MinimapArrow.SetActive(show);
    }

    public bool IsVisible()
    {
        return MinimapPanel.cachedGameObject.activeSelf;
    }


    Texture2D _texture;
}




/// <summary>
/// Lazily loaded tile texture and the path of its cached JPG; tex is null while the tile is
/// unloaded.
/// </summary>
public class IWMinimapTextureData
{
    public Texture2D tex;
    public bool cache;
    public string path;

    public IWMinimapTextureData(Texture2D t, bool c, string p)
    {
        tex = t;
        cache = c;
        path = p;
    }
}

/// <summary>
/// One tile in the UI. BasePos is its position before the player offset is applied, and TexX/TexY
/// are the tile indices that AddMinimapElement matches.
/// </summary>
public class IWMinimapCellData
{
    public Transform MinimapCell;
    public Vector3 BasePos;
    public UITexture UITex;
    public IWMinimapTextureData TextureData;
    public int TexX;
    public int TexY;
}
