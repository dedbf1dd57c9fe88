/*
 * Hands its required RectGrid and Parallelepiped to ForbiddenTiles.Initialize in Awake and, while
 * _renderGUI is set, shows the walkability matrix in a 300×600 text area.
 */
using UnityEngine;
using GridFramework.CustomGrids;
using GridFramework.Renderers.Rectangular;

namespace Rollshot {

    [RequireComponent(typeof(RectGrid))]
    [RequireComponent(typeof(Parallelepiped))]
    public class ModelGrid : MonoBehaviour {

        [SerializeField]
        public bool _renderGUI;

        private void Awake() {
            RectGrid grid = GetComponent<RectGrid>();
            Parallelepiped renderer = GetComponent<Parallelepiped>();

            ForbiddenTiles.Initialize(grid, renderer);
        }

        /// <summary>
        /// The matrix string is rebuilt on every GUI event.
        /// </summary>
        private void OnGUI() {
            if (_renderGUI) {
                Rect rect = new Rect(10, 10, 300, 600);
                string text = ForbiddenTiles.MatrixToString();

                GUI.TextArea(rect, text);
            }
        }
    }
}
