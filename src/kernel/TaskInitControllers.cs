/*
 * Task that completes as soon as it starts. Zenject fills its fields with the user controller, the
 * local player model and the main container.
 */
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel {

    public class TaskInitControllers : Task {
        [Inject]
        private UserController userController;

        [Inject(Id = "localplayer")]
        private UserModel player;

        [Inject(Id = "MainContainer")]
        private DiContainer container;

        protected override void DoStart() {
            Complete();
        }
    }
}
