common.page = true;
