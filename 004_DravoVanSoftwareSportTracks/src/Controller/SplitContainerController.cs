using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Controller
{
   /// <summary>
   /// The SplitContainer does not have a Board control, so it tends to not be restored to correct positions.
   /// This controller saves the position of the Splitter as a percentage of the window.
   /// </summary>
   internal class SplitContainerController: ControlModelAccessor<int>
   {
      /// <summary>
      /// The SplitContainer itself is stored with 0-10,000 scale, so that we can round accurately
      /// when converting back to percentage values.
      /// </summary>
      public static int SplitterValuePercentMultiplier = 10000;

      private SplitContainer container;

      /// <summary>
      /// Pushes the saved value into the container first, then keeps control and model in step.
      /// Disposing the container detaches both handlers, so the model no longer references this
      /// controller.
      /// </summary>
      public SplitContainerController(SplitContainer container, INotifyPropertyChanged model, string modelPropertyName)
         : base(model, modelPropertyName)
      {
         this.container = container;
         // Runs before the handlers are attached, so the initial placement is not reported back to
         // the model as a user move.
         SetInitialControlValue();

         container.SplitterMoved += new SplitterEventHandler(container_SplitterMoved);
         model.PropertyChanged += new PropertyChangedEventHandler(model_PropertyChanged);
         container.Disposed += delegate
         {
            container.SplitterMoved -= new SplitterEventHandler(container_SplitterMoved);
            model.PropertyChanged -= new PropertyChangedEventHandler(model_PropertyChanged);
         };
      }

      private void SetInitialControlValue()
      {
         // We need to push the container size out first, since
         // when containers are first loaded they are tiny, but they may actually be larger
         // when their docking is complete. If we just set the saved value, it will get clipped to it's initial size.
         container.Parent.Size = new System.Drawing.Size(2000, 1600);

         // Layout docks the container to the oversized parent before the value is set, so the
         // distance is not clipped against the small initial size.
         container.Parent.PerformLayout();
         UpdateControl();
      }

      /// <summary>
      /// The stored scale depends on FixedPanel. Panel1 stores Panel1's pixel size and Panel2
      /// stores Panel2's pixel size. None stores a fraction times SplitterValuePercentMultiplier: a
      /// distance of 300 with ContainerSize 1200 gives 0.25 * 10000 = 2500.
      /// </summary>
      protected override int DoGetControlValue()
      {
         switch (container.FixedPanel)
         {
            case FixedPanel.Panel1:
               return container.SplitterDistance;
            case FixedPanel.Panel2:
               return ContainerSize - container.SplitterDistance;
            case FixedPanel.None:
            default:
               return (int)(((float)container.SplitterDistance / ContainerSize) * SplitterValuePercentMultiplier);
         }
      }

      /// <summary>
      /// This is the inverse of DoGetControlValue. With FixedPanel.None, 2500 at ContainerSize 800
      /// gives 0.25 * 800 = 200 pixels.
      /// </summary>
      protected override void DoSetControlValue(int value)
      {
         int distance = container.SplitterDistance;
         switch (container.FixedPanel)
         {
            case FixedPanel.Panel1:
               // The container must be currently sized for the SplitterDistance to be valid.               
               distance = value;
               break;
            case FixedPanel.Panel2:
               // The container must be currently sized for the SplitterDistance to be valid.
               distance = ContainerSize - value;
               break;
            case FixedPanel.None:
            default:
               distance = (int)(((float)value / SplitterValuePercentMultiplier) * ContainerSize);
               break;
         }         
         container.SplitterDistance = distance;
      }

      /// <summary>
      /// Excludes the splitter itself, so the Panel2 value is Panel2's own size. A width of 1000
      /// with a 4 pixel splitter gives 996.
      /// </summary>
      private int ContainerSize
      {
         get
         {
            // The size of the Container's two panels. We don't use SplitContainer.Height because
            // SplitContainer.IsSplitterFixed == true is buggy with nested containers.
            if (container.Orientation == Orientation.Horizontal)
               return container.Height - container.SplitterWidth;
            return container.Width - container.SplitterWidth;
         }
      }

      private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Matches by substring, not equality, so any property name containing ModelPropertyName
         // also triggers a refresh.
         if (e.PropertyName.Contains(ModelPropertyName))
            OnModelValueChanged();
      }

      private void container_SplitterMoved(object sender, SplitterEventArgs e)
      {
         OnControlValueChanged();
      }
   }
}
