/*
 * Holds every plan item shown on the canvas, along with the mouse-driven state for hover framing,
 * selection, dragging and building new items. Update rebuilds the list from the current project,
 * and AddToCanvas then puts each item's elements onto a PlanCanvas. Mouse handlers share
 * _SelectedItem, _FramedItem, _SelFrame, _CornerFrames, _CornerIdx and _StartX/_StartY. The
 * expected order is SelLeftMouseClick, then MoveItem while the button is held, then StopMoveItem.
 * Whenever an item's shapes may be regenerated, the code removes its canvas children first and
 * adds them back afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using dorvatra.common;
using dorvatra.models;


namespace dorvatra.graphmodels
{
    public class PlanItems
    {
        /// <summary>
        /// The order of this list also breaks ties in GetPlanItem, because among hits of equal type
        /// the earliest one wins.
        /// </summary>
        private ObservableCollection<IPlanItem> _ItemList = new ObservableCollection<IPlanItem>();

        /// <summary>
        /// Corner handles currently on the canvas. The list is kept so that RemoveCorners can take
        /// exactly these elements off again.
        /// </summary>
        private List<Rectangle> _CornerFrames = new List<Rectangle>();
        // Индекс точки на выбранном объекте, к которой привязывают курсор
        private int _CornerIdx = -1;

        public void Update()
        {
            //Обновляет данные из базы
            this._ItemList.Clear();
            // Items are added grouped by kind: models, then radar plans, then sections. Items
            // already on a canvas are not removed here.
            foreach (var v in App.prj.GeoModels)
            {
                GeoModelPlanItem item = new GeoModelPlanItem();
                item.model = v;
                item.PrepareItem();
                this._ItemList.Add(item);
            }

            foreach (var v in App.prj.GeoPlans)
            {
                GeoRadarPlanItem item = new GeoRadarPlanItem();
                item.plan = v;
                item.PrepareItem();
                this._ItemList.Add(item);
            }

            foreach (var v in App.prj.GeoSections)
            {
                GeoSectionPlanItem item = new GeoSectionPlanItem();
                item.section = v;
                item.PrepareItem();
                this._ItemList.Add(item);
            }
        }

        public void AddToCanvas(PlanCanvas planCanvas)
        {
            foreach( var v in this._ItemList )
            {
                foreach( var rect in v.ShapeElements )
                {
                    planCanvas.Children.Add(rect);
                }
                foreach (var rect in v.TextBlockElements)
                {
                    planCanvas.Children.Add(rect);
                }
            }
        }

        // Находит среди объектов ближайший, который содержит точку x,y
        private IPlanItem GetPlanItem(double px, double py)
        {
            IPlanItem rslt = null;
            // Only item types whose integer value is below 10 can be picked. The comparison is
            // strict, so when two hits share a type, the one found first in _ItemList is kept.
            int minIndex = 10;

            foreach (var v in this._ItemList)
            {
                if (v.IsPointOnItem(px, py))
                {
                    // Более высокий объект: условно, чем выше, тем "сильнее" он влияет на других
                    // То есть разрез выще моделей, и другие перекрывают разрезы. В данном случае,
                    // если надо выбрать, то выберется разрез, а не другой план.
                    if ((int)v.ItemType < minIndex)
                    {
                        rslt = v;
                        minIndex = (int)v.ItemType;
                    }
                }
            }

            return rslt;
        }

        private void AddCorners( PlanCanvas planCanvas)
        {
            // With no selection, the handles already in _CornerFrames are added back; after
            // RemoveCorners that list is empty, so nothing is added.
            if (this._SelectedItem != null)
            {
                this._CornerFrames = this._SelectedItem.GetCornerFrames();
            }
            foreach (var v in this._CornerFrames)
            {
                planCanvas.Children.Add(v);
            }
        }
        // Удаляет рамки для изменения положения
        private void RemoveCorners( PlanCanvas planCanvas)
        {
            foreach (var v in this._CornerFrames)
            {
                planCanvas.Children.Remove(v);
            }
            // Clearing the list makes repeated calls harmless, since each handle is removed only
            // once.
            this._CornerFrames.Clear();
        }

        public void ShowFrame(PlanCanvas planCanvas, double x, double y)
        {
            IPlanItem pitem = GetPlanItem(x, y);
            if (pitem != null)
            {
                // Nothing changes when the pointer stays over the framed item or the selected
                // item, which avoids re-creating the frame on every mouse move.
                if (pitem != this._FramedItem && pitem != this._SelectedItem)
                {
                    if (this._FramedItem != null)
                    {
                        planCanvas.Children.Remove(this._SelFrame);
                    }
                    this._FramedItem = pitem;
                    this._SelFrame = this._FramedItem.GetFrame();
                    planCanvas.Children.Add(this._SelFrame);
                    return;
                }
            }
            else
            {
                this._FramedItem = null;
                // Remove is also called when _SelFrame is already null.
                planCanvas.Children.Remove(this._SelFrame);
                this._SelFrame = null;
            }

       }

        // Сразу после щелчка мышью по Canvas. Если попали в объект, то возвращает true
        private IPlanItem _FramedItem;
        /// <summary>
        /// The item whose corner handles are shown and which MoveItem, AddItem, AddFinish and
        /// RemoveItem act on.
        /// </summary>
        private IPlanItem _SelectedItem;
        public IPlanItem SelectedItem { get { return this._SelectedItem; } }
        /// <summary>
        /// The hover outline made by GetFrame. It is kept so it can be removed when the hover
        /// target changes or a new item is selected.
        /// </summary>
        private System.Windows.Shapes.Shape _SelFrame;
        // x и y в последнем положении мыши на выбранном объекте. Для того, чтобы сделать относительные перемещения
        private double _StartX;
        /// <summary>
        /// When dragging a whole item, these hold the last pointer position. They are 0 when no
        /// drag is active or when a corner is being dragged.
        /// </summary>
        private double _StartY;

        public bool SelLeftMouseClick(PlanCanvas planCanvas, double x, double y, double cx, double cy, out bool mustCapture )
        {
            // Returns true only when the click selected a different item. mustCapture is true only
            // when the click landed on the item that was already selected.
            bool rslt = false;
            mustCapture = false;
            IPlanItem pitem = GetPlanItem(x, y);
            if (pitem != null)
            {
                if (pitem != this._SelectedItem)
                {
                    // Clears the previous item's handles and hover frame before the new item's
                    // handles are drawn.
                    if (this._CornerFrames != null)
                    {
                        this.RemoveCorners(planCanvas);
                    }
                    if (_SelFrame != null)
                    {
                        planCanvas.Children.Remove(this._SelFrame);
                        this._SelFrame = null;
                    }

                    this._SelectedItem = pitem;
                    this.AddCorners(planCanvas);
                    this._StartX = 0;
                    this._StartY = 0;
                    this._CornerIdx = -1;
                    rslt = true;
                }
                else
                {
                    // A second click on the selected item begins a drag. Near a corner it drags
                    // that corner; otherwise it moves the whole item, starting from the click
                    // position cx, cy.
                    this._CornerIdx = pitem.GetCornerIdx(x, y);
                    if (this._CornerIdx == -1)
                    {
                        this._StartX = cx;
                        this._StartY = cy;
                    }
                    else
                    {
                        this._StartX = 0;
                        this._StartY = 0;
                    }
                    // The handles are hidden while dragging, and StopMoveItem rebuilds them from
                    // the item's new geometry.
                    RemoveCorners(planCanvas);
                    mustCapture = true;
                }
            }
            else
            {
                // A click on empty space clears the selection but leaves any hover frame in place.
                this._SelectedItem = null;
                this._StartX = 0;
                this._StartY = 0;
                RemoveCorners(planCanvas);
            }

            return rslt;
        }

        // Перемещение выбранного объекта при нажатой левой кнопке мыши
        // x - текущее положение мыши в манипуляторных координатах
        public void MoveItem(double px, double py)
        {
            // In move mode each call passes only the distance since the previous call. Example:
            // start 100, pointer at 105 gives Move(5) and the start becomes 105; the pointer at
            // 107 then gives Move(2). In corner mode the absolute position and the corner index
            // are passed.
            IPlanItem pitem = this._SelectedItem;
            if (pitem != null)
            {
                if (this._CornerIdx == -1) // Режим перемещения
                {
                    pitem.Move(px - this._StartX, py - this._StartY, -1);
                    this._StartX = px;
                    this._StartY = py;
                }
                else // Режим перемещения угла
                {
                    pitem.Move(px, py, this._CornerIdx);
                }
            }
        }

        public void StopMoveItem( PlanCanvas planCanvas)
        {
            this.AddCorners(planCanvas);
        }

        public void RemovePlanItemsCorners( PlanCanvas planCanvas )
        {
            this.RemoveCorners(planCanvas);
        }

        public void ResetSelected()
        {
            // Clears the references only. Canvas elements, including _SelFrame, stay where they
            // are.
            this._SelectedItem = null;
            this._CornerIdx = -1;
            this._FramedItem = null;
        }

        //Существующий план - удалить, добавить, удалить
        private void AddPlanItem(IPlanItem pitem, PlanCanvas pcanv)
        {
            // Shapes are added before text blocks, in the same order as AddToCanvas.
            foreach (var v in pitem.ShapeElements )
            {
                pcanv.Children.Add(v);
            }
            foreach (var v in pitem.TextBlockElements)
            {
                pcanv.Children.Add(v);
            }
        }
        private void RemovePlanItem( IPlanItem pitem, PlanCanvas pcanv)
        {
            foreach (var v in pitem.ShapeElements)
            {
                pcanv.Children.Remove(v);
            }
            foreach (var v in pitem.TextBlockElements)
            {
                pcanv.Children.Remove(v);
            }
            // Also drops the selection handles, so a removed item leaves no handles behind.
            RemoveCorners(pcanv);
        }

        // Добавление нового объекта
        public void AddItem(double x, double y, PlanItemType itemType, PlanCanvas pcanv, BuildType pbuildType)
        {
            // With nothing selected, a click starts a new section or model-bounds item at (x, y);
            // any other itemType is ignored. The new item stays selected, so each later click adds
            // a corner to it.
            if (this._SelectedItem == null)
            {
                switch( itemType )
                {
                    case PlanItemType.Section:
                        this._SelectedItem = new GeoSectionPlanItem(x, y);
                        this._ItemList.Add(this._SelectedItem);
                        // The count starts at 1 and AddItem increments it for each added corner.
                        this._CornerIdx = 1;
                        this.AddPlanItem(this._SelectedItem, pcanv);
                        break;
                    case PlanItemType.ModelBounds:
                        this._SelectedItem = new GeoModelPlanItem(x, y, pbuildType);
                        this._ItemList.Add(this._SelectedItem);
                        this._CornerIdx = 1;
                        this.AddPlanItem(this._SelectedItem, pcanv);
                        break;
                }
            }
            else
            {
                bool? mustFinish = false;
                // The item's shapes are taken off the canvas before AddCorner and put back after
                // it, so any shapes the item rebuilds are the ones shown.
                RemovePlanItem(this._SelectedItem, pcanv);
                mustFinish = this._SelectedItem.AddCorner(x, y);
                this._CornerIdx++;
                AddPlanItem(this._SelectedItem, pcanv);
                if( mustFinish == true )
                {
                    this.AddFinish(pcanv);
                    // After an item is finished through its corners, the add-model toggle on the
                    // main window is switched off.
                    bool? tmpck = App.mainWnd.AddModelBtn.IsChecked;
                    if (tmpck == true && tmpck != null)
                    {
                        App.mainWnd.AddModelBtn.IsChecked = false;
                    }
                }
            }
        }
        public void AddFinish( PlanCanvas planCanvas)
        {
            if( this._SelectedItem != null )
            {
                // The same remove, change and re-add pattern as in AddItem, so the finished look
                // replaces the editing look on the canvas.
                RemovePlanItem(this._SelectedItem, planCanvas);
                RemoveCorners(planCanvas);
                this._SelectedItem.AddFinish();
                AddPlanItem(this._SelectedItem, planCanvas);
                this.ResetSelected();
            }
        }
        public void RemoveItem( PlanCanvas planCanvas )
        {
            if (this._SelectedItem != null)
            {
                RemovePlanItem(this._SelectedItem, planCanvas);
                RemoveCorners(planCanvas);
                // The item's own Delete runs before the item leaves the list, and the selection is
                // then cleared so no handler keeps pointing at it.
                this._SelectedItem.Delete();
                this._ItemList.Remove(this._SelectedItem);
                this.ResetSelected();
            }
        }

        public void SaveItems()
        {
            foreach( var v in this._ItemList)
            {
                // Saves every item, not only the changed ones, in list order.
                v.Save();
            }
        }

        // Результат true, если было сделано двойное нажатие левой кнопкой мыши на объекте, иначе false
        public bool DblClick( Point point )
        {
            // The same hit test as a single click, so the item that would be selected is the one
            // whose form opens. ShowForm blocks until the form closes.
            IPlanItem item = GetPlanItem(point.X, point.Y);

            if( item == null )
            {
                return false;
            }

            item.ShowForm();

            return true;
        }
    }
}
