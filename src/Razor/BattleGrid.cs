/*
 * Converts between world positions and cells of a flat grid placed in the scene. Start measures
 * the two axes from the origin transform to the axis transforms and divides each length by the
 * cell count (10 by 10 by default) to get the cell size, so the conversions hold only after Start.
 * World2Grid projects a point onto those axes and floors the result; Grid2World and Grid2Local
 * return a cell's centre.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Razor
{
    public class BattleGrid : MonoBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public struct GridDesc
        {
            public Transform m_Origin;
            public Transform m_Axis_X;
            public Transform m_Axis_Y;
        }
        [SerializeField]
        public GridDesc m_Desc;

        [SerializeField]
        protected Vector2 m_GridsCount = new Vector2(10, 10);
        protected Vector3 m_AxisX;
        protected Vector3 m_AxisY;
        protected Vector2 m_GridDim;

        protected WarFog m_WarFog;

        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 gpos = World2Grid(eventData.pointerCurrentRaycast.worldPosition);
        }

        /// <summary>
        /// Distance along each axis keeps its sign, so points behind the origin map to negative cells.
        /// With a 100 unit axis and 10 cells, 37 units along it gives cell 3.
        /// </summary>
        public Vector2 World2Grid(Vector3 wpos)
        {
            Vector3 lpos = wpos - m_Desc.m_Origin.position;
            lpos.y = 0;
            return new Vector2(Mathf.Floor(Vector3.Dot(lpos, m_AxisX.normalized) / m_GridDim.x),
                Mathf.Floor(Vector3.Dot(lpos, m_AxisY.normalized) / m_GridDim.y));
        }

        public Vector3 Grid2World(Vector2 grid)
        {
            // Centres are offset along world X and Z, so with 10-unit cells, cell (3, 0) is the
            // origin plus (35, 0, 5).
            return m_Desc.m_Origin.position + new Vector3((grid.x + 0.5f) * m_GridDim.x, 0, (grid.y + 0.5f) * m_GridDim.y);
        }

        public Vector3 Grid2Local(Vector2 grid)
        {
            return new Vector3((grid.x + 0.5f) * m_GridDim.x, 0, (grid.y + 0.5f) * m_GridDim.y);
        }

        void Start()
        {
            m_AxisX = m_Desc.m_Axis_X.position - m_Desc.m_Origin.position;
            m_AxisY = m_Desc.m_Axis_Y.position - m_Desc.m_Origin.position;

            m_GridDim.x = m_AxisX.magnitude / m_GridsCount.x;
            m_GridDim.y = m_AxisY.magnitude / m_GridsCount.y;


            // The fog component is searched for among the parent's children, so it can sit beside
            // this grid.
            m_WarFog = transform.parent.GetComponentInChildren<WarFog>();
        }

        
        void Update()
        {

        }
    }
}
