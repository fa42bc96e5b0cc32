/*
 * Scatters a fixed number of pieces at random points in a rectangle on the X and Z axes, centred
 * on this object. It destroys and respawns them when GameplayManager raises the matching events.
 * Generate places pieces one at a time, each kept at least MinDistanceBetweenLastPiece from the
 * piece placed just before it. New pieces are parented to this object and tracked in
 * _instantiatedPieces, so OnDestroyAllPieces can remove them with a particle burst.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiecesGenerator : MonoBehaviour
{
    /// <summary>
    /// Full width and depth of the spawn rectangle; 40 gives a range of 20 units either side of
    /// this transform.
    /// </summary>
    public float HorizontalSize = 40;
    public float VerticalSize = 40;
    public int NumberOfPieces = 10;
    public float MinDistanceBetweenLastPiece = 2;
    [SerializeField]
    private GameObject _particles;
    public GameObject PieceToInstantiate;

    /// <summary>
    /// Computed once in Start, so moving this object or changing the sizes afterwards does not
    /// shift the spawn area.
    /// </summary>
    private float _hMinValue;
    private float _hMaxValue;
    private float _vMinValue;
    private float _vMaxValue;

    private GameObject _newPiece;
    private Vector3 _newPosition;
    private float _newDistance;
    private Vector3 _previousPiecePosition;

    private List<GameObject> _instantiatedPieces;

    // Use this for initialization
    void Start()
    {
        MonoSingleton<GameplayManager>.Instance.OnDestroyAllPieces += OnDestroyAllPieces;
        MonoSingleton<GameplayManager>.Instance.OnRegeneratePieces += OnRegeneratePieces;

        _instantiatedPieces = new List<GameObject>();
        // Seeding with the generator's own position keeps the first piece away from the centre.
        _previousPiecePosition = this.transform.position;
        _hMinValue = this.transform.position.x - HorizontalSize / 2;
        _hMaxValue = this.transform.position.x + HorizontalSize / 2;
        _vMinValue = this.transform.position.z - VerticalSize / 2;
        _vMaxValue = this.transform.position.z + VerticalSize / 2;
        Generate();
    }

    private void OnDestroy()
    {
        MonoSingleton<GameplayManager>.Instance.OnDestroyAllPieces -= OnDestroyAllPieces;
        MonoSingleton<GameplayManager>.Instance.OnRegeneratePieces -= OnRegeneratePieces;
    }

    private void OnDestroyAllPieces()
    {
        foreach(GameObject piece in _instantiatedPieces)
        {
            // Pieces already destroyed elsewhere compare equal to null in Unity and are skipped.
            if(piece != null)
            {
                Instantiate(_particles, piece.transform.position, Quaternion.identity);
                Destroy(piece);
            }
        }
        _instantiatedPieces.Clear();
    }

    private void OnRegeneratePieces()
    {
        Generate();
    }

    private void Generate()
    {
        // Spacing is only checked against the previous piece, so non-consecutive pieces can still
        // land close together. _previousPiecePosition also carries over between calls, so a
        // regeneration measures from the last piece of the earlier batch.
        for (int i = 0; i < NumberOfPieces; i++)
        {
            SearchForValidPosition(_previousPiecePosition);
            _newPiece = Instantiate(PieceToInstantiate);
            _newPiece.transform.position = _newPosition;
            _newPiece.transform.Rotate(_newPiece.transform.up, Random.Range(0f, 360f));
            _previousPiecePosition = _newPosition;
            _newPiece.transform.parent = this.transform;
            _instantiatedPieces.Add(_newPiece);
            Instantiate(_particles, _newPosition, Quaternion.identity);
        }
    }

    private void SearchForValidPosition(Vector3 referencePos)
    {
        // Gives up after 100 tries and keeps the last point, even if it is too close, so a spacing
        // the rectangle cannot satisfy does not loop forever. Y comes from this transform, so
        // every piece sits at the generator's height.
        int attempts = 100;
        do
        {
            _newPosition = new Vector3(Random.Range(_hMinValue, _hMaxValue), this.transform.position.y, Random.Range(_vMinValue, _vMaxValue));
            _newDistance = (_newPosition - referencePos).magnitude;
            --attempts;
        }
        while (_newDistance < MinDistanceBetweenLastPiece && attempts > 0);
    }
}
