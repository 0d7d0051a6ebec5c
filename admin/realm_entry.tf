<html>
<head>
<title>fenvozo administration - Realm</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Realm</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="realm_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Realm</td><td><input type="text" name="realm" value="%realm%" size="40"></td></tr>
<tr><td>Class</td><td><input type="text" name="class_file" value="%class_file%" size="40"></td></tr>
<tr><td>Parameters (name=value a line)</td><td><textarea name="parameters" rows="4" cols="50">%parameters%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
